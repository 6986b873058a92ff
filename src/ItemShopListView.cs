/*
 * Builds a scrolling list of speed-up items on a pooled ListView. SpeedUpItemListView supplies the
 * ListView's callbacks, reuses row objects through a queue, and forwards each row's buy-and-use
 * and use clicks to its own handlers. Each SpeedUpItemListItem shows one ItemVO with either the
 * owned count and a use button, or a price and a buy button. Clicking the row opens the item-info
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SpeedUpItemListItem : MonoBehaviour
{
	private ItemVO m_Item;
	public UILabel lblTitle;
	public LoadTexture texIcon;
	public UISprite sprQuality;
	public GameObject objUseGroup;
	public UILabel lblFixOwn;
	public UILabel lblOwnCount;
	public UILabel lblUse;
	
	public GameObject objBuyGroup;
	public UILabel lblBuyAndUse;
	public UILabel lblPrice;
	public Color DefaultColorWhenOff;
	public Color OffPriceColor;
	
	public System.Action<ItemVO> hdlBtnBuyClicked;
	public System.Action<ItemVO> hdlBtnUseClicked;
	
	int m_refreshFrame = -1;

	public void SetData(ItemVO itemVO)
	{
		m_Item = itemVO;
		lblTitle.text = m_Item.name;
		texIcon.spriteName = m_Item.item.item_icon;
		sprQuality.color = Utils.getQualityColor(m_Item.item.item_quality);
		
		// The count is read from the player's item proxy on every SetData, so recycled rows show
		// current counts.
		int itemCount = App.ProxyMgr.PlayerItemProxy.GetItemCount(m_Item.item.item_name);
		if (itemCount > 0) {
			objUseGroup.SetActive(true);
			objBuyGroup.SetActive(false);
			lblFixOwn.text = DI18n.T("common.own") + ": ";
			lblFixOwn.GetComponent<GUIAnchor>().SetDirty();
			lblOwnCount.text = UILabel.FormateNumberText(itemCount.ToString(), UILabel.NumShowType.Full);
			lblOwnCount.GetComponent<GUIAnchor>().SetDirty();
			lblUse.text = DI18n.T("button.use");
		} else {
			objUseGroup.SetActive(false);
			objBuyGroup.SetActive(true);
			lblBuyAndUse.text = DI18n.T("button.buy_and_use");
			// On a discount, the list price is struck through ahead of the sale price, so 500 and
			// 400 show as [s]500[/s]  400.
			if (m_Item.shop.off_price < m_Item.shop.default_price) {
				lblPrice.text = Utils.ToHtmlColor(DefaultColorWhenOff) + "[s]" + m_Item.shop.default_price + "[/s]  " + Utils.ToHtmlColor(OffPriceColor) + m_Item.shop.off_price.ToString();
			} else {
				lblPrice.text = m_Item.shop.default_price.ToString();
			}
			lblPrice.GetComponent<GUIAnchor>().SetDirty();
			m_refreshFrame = Time.frameCount + 2;
		}
	}
	
	public void OnBtnBuyClicked()
	{
		hdlBtnBuyClicked(m_Item);
	}
	
	public void OnBtnUseClicked()
	{
		hdlBtnUseClicked(m_Item);
	}
	
	public void OnItemClicked()
	{
		ItemInfoMediator.ItemInfoVM param = new ItemInfoMediator.ItemInfoVM();
		param.type = DropItemVO.DropType.ITEM;
		param.name = m_Item.item.item_name;
		App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, param);
	}

}

public class SpeedUpItemListView : MonoBehaviour
{
	List<ItemVO> m_List;
	
	public ListView listView;
	public SpeedUpItemListItem ListItemTmp;

	private Queue<SpeedUpItemListItem> m_Pool = new Queue<SpeedUpItemListItem>();
	
	public System.Action<ItemVO> hdlBtnBuyAndUseClicked;
	public System.Action<ItemVO> hdlBtnUseClicked;

	/// <summary>
	/// Call this before the ListView asks for rows. It installs all five callbacks, hides the
	/// template, drops existing rows and pooled objects, then reloads.
	/// </summary>
	public void SetData(List<ItemVO> items)
	{
		m_List = items;
		
		ListItemTmp.gameObject.SetActive(false);
		listView.getItemHandler = GetItem;
		listView.returnItemHandler = ReturnItem;
		listView.updateItemDataHandler = UpdateItemData;
		listView.getItemCountHandler = GetItemCount;
		listView.getItemHeightHandler = GetItemHeight;
		listView.Clear();
		ClearPool();
		listView.ReloadData();
	}
	
	void ClearPool()
	{
		listView.Clear();
		foreach (var item in m_Pool) {
			NGUITools.Destroy(item.gameObject);
		}
		m_Pool.Clear();
	}

	GameObject GetItem(int index)
	{
		SpeedUpItemListItem listItem = null;
		if (m_Pool.Count > 0) {
			listItem = m_Pool.Dequeue();
		} else {
			// Pooled rows are reused first. New copies come from the hidden template, so each row
			// is activated below.
			listItem = Instantiate(ListItemTmp) as SpeedUpItemListItem;
		}
		listItem.gameObject.SetActive(true);
		
		// Data and handlers are set again on every fetch because a pooled row may last have shown
		// another index.
		listItem.SetData(m_List[index]);
		listItem.hdlBtnBuyClicked = OnBtnBuyAndUseClicked;
		listItem.hdlBtnUseClicked = OnBtnUseClicked;

		return listItem.gameObject;
	}

	void ReturnItem(GameObject item, int index)
	{
		item.SetActive(false);
		// Returned rows are hidden and queued for GetItem instead of being destroyed.
		m_Pool.Enqueue(item.GetComponent<SpeedUpItemListItem>());
	}
	
	void UpdateItemData(GameObject itemGo, int index)
	{
		SpeedUpItemListItem listItem = itemGo.GetComponent<SpeedUpItemListItem>();
		listItem.SetData(m_List[index]);
		listItem.hdlBtnBuyClicked = OnBtnBuyAndUseClicked;
		listItem.hdlBtnUseClicked = OnBtnUseClicked;
	}
	
	int GetItemCount()
	{
		// A null list, as before the first SetData, counts as empty.
		return m_List != null ? m_List.Count : 0;
	}
	
	float GetItemHeight(int index)
	{
		// Every row has the same fixed height of 155 units.
		return 155;
	}
	
	void OnBtnBuyAndUseClicked(ItemVO itemVO)
	{
		hdlBtnBuyAndUseClicked(itemVO);
	}
	
	void OnBtnUseClicked(ItemVO itemVO)
	{
		hdlBtnUseClicked(itemVO);
	}
}
