/*
 * Feeds a recycled ListView with item rows for one filter type, either inventory or store. SetData
 * stores the list and type, shows the empty tip when there are no items, installs the ListView
 * callbacks, then destroys the old pooled rows and reloads. GetItem and UpdateItemData both refill
 * a row and re-point its buy and use buttons to this view, which passes the item to
 * hdlBtnBuyClicked or hdlBtnUseClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemListView : MonoBehaviour {

    /// <summary>
    /// Hidden rows from ReturnItem, reused by GetItem until ClearPool destroys them.
    /// </summary>
    private Queue<ItemListItem> mPool = new Queue<ItemListItem>();
    private List<ItemVO> mList;
    /// <summary>
    /// Passed to every row so that each row picks inventory or store mode.
    /// </summary>
    private ItemFilterType mFilterType;
    public UILabel lblEmptyTips;

    public ListView listView;
    public ItemListItem itemListItemTmp;

    public System.Action<ItemVO> hdlBtnBuyClicked;
    public System.Action<ItemVO> hdlBtnUseClicked;

    void Start()
    {
        lblEmptyTips.text = DI18n.T("dialog.item_bag.no_item");
    }

    public void SetData(List<ItemVO> items, ItemFilterType filterType)
    {
        // items must not be null, because its Count is read to toggle the empty tip.
        mList = items;
        mFilterType = filterType;
        itemListItemTmp.gameObject.SetActive(false);

        // PKGuide Judge if Empty
        lblEmptyTips.gameObject.SetActive(mList.Count == 0);

        listView.getItemHandler = this.GetItem;
        listView.returnItemHandler = this.ReturnItem;
        listView.updateItemDataHandler = this.UpdateItemData;
        listView.getItemCountHandler = this.GetItemCount;
        listView.getItemHeightHandler = this.GetItemHeight;
        listView.Clear();
        ClearPool();
        listView.ReloadData();
    }

    /// <summary>
    /// Clears the list, then destroys every pooled row. The queue itself is emptied only after the
    /// loop, so it is not changed while being enumerated.
    /// </summary>
    void ClearPool()
    {
        listView.Clear();
        foreach (var item in mPool)
        {
            NGUITools.Destroy(item.gameObject);
        }
        mPool.Clear();
    }

    /// <summary>
    /// Whether the row is pooled or newly cloned, it is activated, filled for this index and
    /// re-wired.
    /// </summary>
    private GameObject GetItem(int index)
    {
        ItemListItem itemListItem = null;
        if (mPool.Count > 0)
        {
            itemListItem = mPool.Dequeue();
        }
        else
        {
            itemListItem = Object.Instantiate(itemListItemTmp) as ItemListItem;
        }

        itemListItem.gameObject.SetActive(true);
        itemListItem.SetData(mList[index], mFilterType);
        // The handlers are reassigned on every fill so that a reused row points at this view.
        itemListItem.hdlBtnBuyClicked = this.OnBtnBuyClicked;
        itemListItem.hdlBtnUseClicked = this.OnBtnUseClicked;

        return itemListItem.gameObject;
    }

    private void ReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        mPool.Enqueue(item.GetComponent<ItemListItem>());
    }

    private void UpdateItemData(GameObject itemGo, int index)
    {
        ItemListItem itemListItem = itemGo.GetComponent<ItemListItem>();
        itemListItem.SetData(mList[index], mFilterType);
        itemListItem.hdlBtnBuyClicked = this.OnBtnBuyClicked;
        itemListItem.hdlBtnUseClicked = this.OnBtnUseClicked;
    }

    private int GetItemCount() 
    {
        // The count is 0 until SetData provides a list.
        return mList != null ? mList.Count : 0;
    }

    private float GetItemHeight(int index)
    {
        // Every row is 180 units high whatever the index.
        return 180;
    }

    // EventHandler
    private void OnBtnBuyClicked(ItemVO itemVO) {
        // Throws if the outer handler is unassigned.
        hdlBtnBuyClicked(itemVO);
    }

    private void OnBtnUseClicked(ItemVO itemVO)
    {
        hdlBtnUseClicked(itemVO);
    }
}
