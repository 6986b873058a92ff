/*
 * Feeds a recycled ListView with filter rows and tracks which row is selected. SetData installs
 * five callbacks on the ListView, clears it, stores the filter list and reloads it. The ListView
 * then calls back into this class to get, fill, return, count and measure rows. A click on a row,
 * or a call to SetSelectIndex, updates mSelectIndex, reloads the list so every row redraws its
 * focus state, and passes the chosen filter to hdlFilterClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemFilterView : MonoBehaviour {

    /// <summary>
    /// Rows hidden by ReturnItem wait here until GetItem reuses them.
    /// </summary>
    private Queue<ItemFilterItem> mPool = new Queue<ItemFilterItem>();
    private List<ItemFilterVO> mFilters;
    /// <summary>
    /// Index of the focused row. It starts at 0, so the first row shows focus until something else
    /// is selected.
    /// </summary>
    private int mSelectIndex;
    public UILabel lblInventory;
    public UISprite sprInventoryFocus;
    public UILabel lblStore;
    public UISprite sprStoreFocus;
    public ListView filterList;
    public float filterItemHeight;
    public ItemFilterItem filterItemTmp;

    public System.Action<ItemFilterVO> hdlFilterClicked;

    public void SetData(List<ItemFilterVO> filters)
    {
        // The template stays hidden so that only its clones appear in the list.
        filterItemTmp.gameObject.SetActive(false);
        filterList.getItemHandler = this.GetItem;
        filterList.returnItemHandler = this.ReturnItem;
        filterList.updateItemDataHandler = this.UpdateItemData;
        filterList.getItemCountHandler = this.GetItemCount;
        filterList.getItemHeightHandler = this.GetItemHeight;
        filterList.Clear();
        ClearPool();
        // Stored before ReloadData because every callback installed above reads mFilters.
        mFilters = filters;
        filterList.ReloadData();
        filterList.ResetPosition();
    }

    private void ClearPool()
    {
        filterList.Clear();
    }

    /// <summary>
    /// Runs the same path as a click, so the outer hdlFilterClicked fires as well. The index must
    /// lie within mFilters.
    /// </summary>
    public void SetSelectIndex(int index)
    {
        OnFilterClicked(mFilters[index], index);
    }

    /// <summary>
    /// A pooled row is reactivated as it is. A new clone is parented under the list, wired to
    /// OnFilterClicked and filled for this index.
    /// </summary>
    private GameObject GetItem(int index)
    {
        GameObject itemGo = null;
        if (mPool.Count > 0)
        {
            itemGo = mPool.Dequeue().gameObject;
        }
        else
        {
            ItemFilterItem itemFilter = Instantiate<GameObject>(filterItemTmp.gameObject).GetComponent<ItemFilterItem>();
            itemGo = itemFilter.gameObject;
            itemGo.transform.parent = filterList.transform;
            itemFilter.hdlFilterClicked = new System.Action<ItemFilterVO, int>(OnFilterClicked);
            itemFilter.SetData(mFilters[index], index == mSelectIndex, index);
        }

        itemGo.SetActive(true);
        return itemGo;
    }

    /// <summary>
    /// Hides the row and queues its component so that GetItem can reuse the row.
    /// </summary>
    private void ReturnItem(GameObject itemGo, int index)
    {
        itemGo.SetActive(false);
        mPool.Enqueue(itemGo.GetComponent<ItemFilterItem>());
    }

    private void UpdateItemData(GameObject itemGo, int index)
    {
        ItemFilterItem itemFilter = itemGo.GetComponent<ItemFilterItem>();
        itemFilter.SetData(mFilters[index], index == mSelectIndex, index);
    }

    private int GetItemCount()
    {
        // Before SetData stores a list, the count is 0 and the list draws no rows.
        return mFilters != null ? mFilters.Count : 0;
    }

    /// <summary>
    /// Every row has the same height whatever the index.
    /// </summary>
    private float GetItemHeight(int index)
    {
        return filterItemHeight;
    }

    #region EventHandler
    /// <summary>
    /// Example: clicking row 2 sets mSelectIndex to 2, and ReloadData refills the rows so that only
    /// the row with index 2 gets focus true. The filter then goes to hdlFilterClicked, which must
    /// be assigned.
    /// </summary>
    public void OnFilterClicked(ItemFilterVO filter, int index)
    {
        mSelectIndex = index;
        filterList.ReloadData();

        hdlFilterClicked(filter);
    }
    #endregion

}
