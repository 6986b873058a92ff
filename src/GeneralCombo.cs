/*
 * Shows a scrolling list of general combinations in a ListView, pooling row objects. SetData
 * creates a hidden measuring copy of the row template and installs the list handlers on first use,
 * then replaces the combo list and reloads from the top. Row heights are found by filling that
 * hidden copy with each combo's data.
 */
using UnityEngine;
using System.Collections.Generic;
using Callback = System.Action;

public class GeneralCombo : MonoBehaviour
{
    public GameObject generalCombTemp;
    public ListView listView;
    /// <summary>
    /// Rows returned by the list are deactivated and queued here, and reused before new ones are
    /// instantiated.
    /// </summary>
    private Queue<GameObject> objectPool = new Queue<GameObject>();
    private List<GeneralProxy.GeneralCombInfo> comboList = new List<GeneralProxy.GeneralCombInfo>();
    private GeneralComboTipItem tempTimpItem;
    private GameObject cacheForCount;

    /// <summary>
    /// Added to each measured row height; e.g. a row measuring 120 is given 155.
    /// </summary>
    public float itemGap = 35;

    private bool isInit;

    private void InitList()
    {
        listView.getItemHandler = (int index) =>
        {
            GameObject item = null;
            if (objectPool.Count > 0)
            {
                item = objectPool.Dequeue();
            }
            else
            {
                item = GameObject.Instantiate(generalCombTemp);
                item.transform.parent = listView.transform;
                item.transform.localScale = Vector3.one;
            }
            item.SetActive(true);
            return item;
        };

        listView.updateItemDataHandler = (item, index) =>
        {
            GeneralProxy.GeneralCombInfo info = comboList[index];
            GeneralComboTipItem ctl = item.GetComponent<GeneralComboTipItem>();
            ctl.SetData(info);
        };

        listView.returnItemHandler = (item, index) =>
        {
            item.SetActive(false);
            objectPool.Enqueue(item);
        };

        listView.getItemCountHandler = () =>
        {
            return comboList.Count;
        };

        // Heights are measured on the hidden cacheForCount instance, so this handler relies on
        // SetData creating it before InitList runs.
        listView.getItemHeightHandler = (int index) =>
        {
            if (tempTimpItem == null)
            {
                tempTimpItem = cacheForCount.GetComponent<GeneralComboTipItem>();
                // 锁定了单行同级武将
                tempTimpItem.SetCountHeight(true);
            }
            tempTimpItem.SetData(comboList[index]);
            return tempTimpItem.GetHeight() + itemGap;
        };
    }

    /// <summary>
    /// 设置组合数据
    /// </summary>
    public void SetData(List<GeneralProxy.GeneralCombInfo> combos)
    {
        if (!isInit)
        {
            // Created once and kept inactive; it serves only height measurement.
            if (cacheForCount == null)
            {
                cacheForCount = GameObject.Instantiate(generalCombTemp);
                cacheForCount.transform.parent = transform;
                cacheForCount.SetActive(false);
            }
            InitList();
            isInit = true;
        }
        comboList.Clear();
        comboList.AddRange(combos);
        // Scroll back to the start before reloading so the new list is not shown at the old
        // offset.
        listView.ResetPosition();
        listView.ReloadData();
    }
}
