/*
 * Swaps tree sprites in building objects for the variant that matches the player's camp. SetCamp
 * must run first: it picks the target sprite and collects the names of all assigned tree sprites.
 * Pretreat then replaces every SpriteRenderer whose sprite name matches one of those names.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityBuildingPretreater : MonoBehaviour
{

    #region Properties

    public Sprite northTree;
    public Sprite westTree;
    public Sprite southTree;
    public Sprite eastTree;

    private const int CampCount = 4;

    private int camp = -1;

    private Dictionary<int, string> treeNames = null;
    private Sprite dstTree = null;

    private const string TreeSpriteName = "tree_0";

    #endregion // Properties

    #region Public

    public void SetCamp(int camp)
    {
        this.camp = camp;
        // Camp indexes map as 0 north, 1 west, 2 east and 3 south. An index outside 0–3 makes the
        // lookup below throw KeyNotFoundException.
        Dictionary<int, Sprite> trees = new Dictionary<int, Sprite>()
            {
                {0, northTree},
                {1, westTree},
                {2, eastTree},
                {3, southTree},
            };

        dstTree = trees[camp];
        treeNames = new Dictionary<int, string>();
        foreach (var pair in trees)
        {
            if (pair.Value != null)
            {
                treeNames.Add(pair.Key, pair.Value.name);
            }
        }
    }

    public void Pretreat(GameObject building)
    {
        ReplaceTree(building);
    }

    #endregion // Public

    #region Private

    private void ReplaceTree(GameObject building)
    {
        // Does nothing until SetCamp has run with a camp in range and a target sprite assigned.
        if (building != null && camp >= 0 && camp < CampCount && treeNames != null && dstTree != null)
        {
            SpriteRenderer[] srs = building.transform.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var sr in srs)
            {
                if (sr != null && sr.sprite != null)
                {
                    if (treeNames.ContainsValue(sr.sprite.name))
                    {
                        sr.sprite = dstTree;
                    }
                }
            }
        }
    }

    #endregion // Private
}
