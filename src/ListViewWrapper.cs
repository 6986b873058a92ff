using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a ListView over a plain object array with rows copied from one template and pooled;
/// DataAssignFunc fills a row from its data entry.
/// </summary>
public class ListViewWrapper
{
    private ListView mListView;
    private GameObject mTemplate;
    private int mItemHeight;
    private Queue<GameObject> mPool = new Queue<GameObject>();
    private object[] mDataArray = new object[0];

    public Action<GameObject, object> DataAssignFunc;
    public Action DragEndFromBottom;

    public ListViewWrapper(ListView listView, GameObject template, int itemHeight)
    {
        mListView = listView;
        mTemplate = template;
        mItemHeight = itemHeight;
        Utils.SetActive(mTemplate, false);

        mListView.getItemCountHandler = () => mDataArray.Length;
        mListView.getItemHeightHandler = index => mItemHeight;
        mListView.getItemHandler = GetItem;
        mListView.returnItemHandler = (item, index) =>
        {
            Utils.SetActive(item, false);
            mPool.Enqueue(item);
        };
        mListView.updateItemDataHandler = (item, index) =>
        {
            if (DataAssignFunc != null)
                DataAssignFunc(item, mDataArray[index]);
        };
        mListView.dragEndFromBottom = () =>
        {
            if (DragEndFromBottom != null)
                DragEndFromBottom();
        };
    }

    /// <summary>
    /// Setting the data redraws the rows in place.
    /// </summary>
    public object[] DataArray
    {
        get { return mDataArray; }
        set
        {
            mDataArray = value ?? new object[0];
            ApplyGrid(true);
        }
    }

    /// <summary>
    /// Redraws every row from the data; without keepPosition the list scrolls back to the top.
    /// </summary>
    public void ApplyGrid(bool keepPosition)
    {
        mListView.Clear();
        mListView.ReloadData();
        if (!keepPosition)
            mListView.ResetPosition();
    }

    public void ClearAll()
    {
        mDataArray = new object[0];
        ApplyGrid(false);
    }

    private GameObject GetItem(int index)
    {
        GameObject item = mPool.Count > 0 ? mPool.Dequeue() : (GameObject)UnityEngine.Object.Instantiate(mTemplate);
        Utils.SetActive(item, true);
        return item;
    }
}
