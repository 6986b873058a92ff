using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of console items made from itemTemplate: Layout makes menuCount items and places them
/// from left to right.
/// </summary>
public class ConsoleNavigationMenu : MonoBehaviour
{
    public GameObject itemTemplate;
    public GameObject itemRoot;
    public int menuCount;
    public float itemSpacing = 120f;

    [HideInInspector]
    public List<GameObject> items = new List<GameObject>();

    /// <summary>
    /// Item i is a tutorial trigger named TriggerPrefix + i.
    /// </summary>
    protected virtual string TriggerPrefix { get { return "ConsoleNavigationMenu"; } }

    /// <summary>
    /// spacings[i] is the gap after item i; the last value is used for the rest, and with none
    /// itemSpacing is used.
    /// </summary>
    public void Layout(List<int> spacings = null)
    {
        GameObject parent = itemRoot != null ? itemRoot : gameObject;
        while (items.Count < menuCount)
        {
            GameObject item = (GameObject)Instantiate(itemTemplate);
            Utils.AddChildAndReset(parent, item);
            Utils.SetActive(item, true);
            FTETrigger trigger = item.GetComponent<FTETrigger>();
            if (trigger == null)
            {
                trigger = item.AddComponent<FTETrigger>();
            }
            trigger.triggerName = TriggerPrefix + items.Count;
            items.Add(item);
        }

        float x = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].transform.localPosition = new Vector3(x, 0f, 0f);
            float gap = itemSpacing;
            if (spacings != null && spacings.Count > 0)
            {
                gap = spacings[Mathf.Min(i, spacings.Count - 1)];
            }
            x += gap;
        }
    }
}
