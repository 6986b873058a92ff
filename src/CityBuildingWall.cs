/*
 * Controls the five front sections of a city wall. SetDamaged either replaces the gate, wall and
 * tower children of each section with damaged copies, or destroys those copies and shows the
 * originals again. The copies are tracked per section so they can be destroyed later.
 * SetFrontDamage passes one damage value per section to every renderer's shader. Start gives the
 * sibling CityBuilding a level taken from the defender data of the running battle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityBuildingWall : MonoBehaviour
{

    #region Properties

    public GameObject frontGroup;

    public GameObject front0;
    public GameObject front1;
    public GameObject front2;
    public GameObject front3;
    public GameObject front4;

    public GameObject damagedGateTemplate;
    public GameObject damagedTowerTemplate;
    public GameObject damagedWallTemplate;

    public GameObject[] blastEffects;

    /// <summary>
    /// Maps each section index to the damaged copies made for it, so an undamaged call destroys
    /// exactly those.
    /// </summary>
    private Dictionary<int, List<GameObject>> _damagedGoMap = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// Number of front sections. blastEffects and the damage array are indexed in step with
    /// front0–front4.
    /// </summary>
    private const int FrontPiece = 5;

    #endregion // Properties

    #region Public

    public void SetDamaged(bool damaged, bool playBlastEffect = true)
    {
        GameObject[] frontPieces = new GameObject[] {
            front0,
            front1,
            front2,
            front3,
            front4
        };

        for (int i = 0; i < FrontPiece; i++)
        {
            if (damaged)
            {
                // Blast effect i belongs to section i, so blastEffects needs at least five
                // entries.
                if (playBlastEffect)
                    blastEffects[i].SetActive(true);

                // Copies are parented only after this loop ends, so childCount does not grow while
                // iterating and new copies are never examined.
                for (int j = 0; j < frontPieces[i].transform.childCount; j++)
                {
                    Transform trans = frontPieces[i].transform.GetChild(j);
                    
                    GameObject damagedTemplate = null;
                    // The name tests are substring matches checked in this order, so the first
                    // match wins. A gate_above child gets no copy and is only hidden.
                    if (trans.name.Contains("gate_below"))
                    {
                        damagedTemplate = UnityEngine.Object.Instantiate(damagedGateTemplate) as GameObject;
                    }
                    else if (trans.name.Contains("wall_above"))
                    {
                        damagedTemplate = UnityEngine.Object.Instantiate(damagedWallTemplate) as GameObject;
                    }
                    else if (trans.name.Contains("tower_above"))
                    {
                        damagedTemplate = UnityEngine.Object.Instantiate(damagedTowerTemplate) as GameObject;
                    }
                    else if (trans.name.Contains("gate_above"))
                    {
                        trans.gameObject.SetActive(false);
                    }


                    if (damagedTemplate != null)
                    {
                        // Utils.CopyTrans is given the original's transform and the copy's, then
                        // the two are swapped: the original is hidden and the copy is shown.
                        Utils.CopyTrans(trans, damagedTemplate.transform);
                        trans.gameObject.SetActive(false);
                        damagedTemplate.SetActive(true);
                        if (!_damagedGoMap.ContainsKey(i))
                        {
                            _damagedGoMap.Add(i, new List<GameObject>());
                        }
                        _damagedGoMap[i].Add(damagedTemplate);
                    }
                }
                if (_damagedGoMap.ContainsKey(i))
                {
                    foreach (GameObject dgo in _damagedGoMap[i])
                    {
                        dgo.transform.parent = frontPieces[i].transform;
                    }
                }
            } 
            else 
            {
                // In the undamaged case, this section's copies are destroyed and its list emptied,
                // so a later damaged call starts fresh.
                if (_damagedGoMap.ContainsKey(i))
                {
                    foreach (GameObject dgo in _damagedGoMap[i])
                    {
                        NGUITools.DestroyImmediate(dgo);
                    }
                    _damagedGoMap[i].Clear();
                }
                foreach (GameObject blastEffect in blastEffects)
                {
                    blastEffect.SetActive(false);
                }
                // Every child of the section is shown again except ef_blast, which stays hidden;
                // this undoes the hiding done in the damaged case.
                for (int j = 0; j < frontPieces[i].transform.childCount; j++)
                {
                    if (frontPieces[i].transform.GetChild(j).name == "ef_blast")
                    {
                        frontPieces[i].transform.GetChild(j).gameObject.SetActive(false);    
                    }
                    else
                    {
                        frontPieces[i].transform.GetChild(j).gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    public void SetFrontDamage(float[] damage)
    {
        // A missing or wrong-length array is replaced by five zeros, giving every section
        // _Threshold 0.
        if(null == damage || damage.Length != FrontPiece)
        {
            damage = new float[FrontPiece];
            for(int i = 0; i < FrontPiece; ++i)
            {
                damage[i] = 0.0f;
            }
        }

        GameObject[] frontObjs = new GameObject[FrontPiece] {front0, front1, front2, front3, front4};
        for(int i = 0; i < FrontPiece; ++i)
        {
            if(null != frontObjs[i])
            {
                Renderer[] frontRenderers = frontObjs[i].GetComponentsInChildren<Renderer>(true);
                if(null != frontRenderers && frontRenderers.Length > 0)
                {
                    foreach(Renderer renderer in frontRenderers)
                    {
                        // Reading renderer.material gives each renderer its own material instance,
                        // so the value affects only this wall's renderers.
                        renderer.material.SetFloat("_Threshold", damage[i]);
                    }
                }
            }
        }
    }

    #endregion // Public

    #region MonoBehaviour

    void Start()
    {
        // Only in the city or city-battle scene, and only with running battle data, a Building is
        // built here with the defender's wall level, so the CityBuilding label shows it.
        if (null != App.SceneMgr)
        {
            if (App.SceneMgr.IsInCityScene ||
                App.SceneMgr.IsInCityBattleScene)
            {
                if (null != BattleView.Current &&
                    null != BattleView.Current.RunningBattleData)
                {
                    proto_structs.Building fakeBuilding = new proto_structs.Building();
                    fakeBuilding.level = BattleView.Current.RunningBattleData.defender.wall_lvl;
                    fakeBuilding.name = "wall";
                    gameObject.GetComponent<CityBuilding>().SetData(fakeBuilding);
                }
            }
        }
    }

    #endregion // MonoBehaviour
}
