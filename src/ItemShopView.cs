/*
 * Hosts the item shop's tabbed screen. A row of toggles maps index by index onto the
 * ItemFilterType values. Any selection, whether from a toggle or from SetSelectFilter, is reported
 * through hdlBtnFilterTypeSelected. It also loads the black-market subview asynchronously, fills
 * the alliance-shop grid from pooled item objects, and shows lock buttons for the mystery and
 * alliance shops. The IEventMenuView members report no menu entries and no footer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemShopView : GUIView, IEventMenuView
{
	public ItemListView                  itemListView;
	public ItemFilterView                itemFilterView;
	public UIToggle[]                    togTypes;
	public GameObject[]                  subViews;
	
	public GameObject blackMarketViewContainer;
	public GameObject btnMysteryLock;
	public GameObject btnAllianceLock;
	public GameObject btnInventory;
	public BlackMarketShopView blackMarketView;
	
	private ItemFilterType              mSelectType;
	
	public System.Action<ItemFilterType>  hdlBtnFilterTypeSelected;
	//------------------------- Alliance Shop -------------------------
	public GridView                      gvAllianceShopItems;
	public GameObject                    allianceShopItemTemplate;
	public UILabel                       lblAllianceCont;
	public UILabel                       lblAllianceShopInfo;
	public GameObject                    allianceInfo;
	
	public TooltipBtn                    tooltip;
	
	private Queue<GameObject>      _pool = new Queue<GameObject>();
	
	private proto_structs.RpAllianceWareBuyTimes  _allianceBuyTimes;
	private List<GDSKit.alliance_shop>            _allianceItems;
	private bool 		_inited;
	
	void Start ()
	{
		// All subviews start hidden, and then only the second one is shown.
		foreach (var v in subViews) {
			v.SetActive(false);
		}
		
		subViews[1].SetActive(true);
		
		// Enum.GetValues returns members ordered by value, so toggle i is labelled with the i-th
		// ItemFilterType. The toggle array must not be longer than the enum.
		var enumValues = System.Enum.GetValues(typeof(ItemFilterType));
		
		for (int i = 0; i < togTypes.Length; i++) {
			var labels = togTypes[i].gameObject.GetComponentsInChildren<UILabel>(true);
			ItemFilterType type = (ItemFilterType)enumValues.GetValue(i);
			
			for (int j = 0; j < labels.Length; j++) {
				labels[j].text = ItemFilterVO.GetFilterTypeName(type);
			}
		}
		UIEventListener.Get(allianceInfo).onClick = OnAllianceInfoClick;
		tooltip.msg = DI18n.T("hints.alliance_shop");
		SetlockState();
	}
	
	public void SetSelectFilter(ItemFilterType selectFilterType)
	{
		var enumValues = System.Enum.GetValues(typeof(ItemFilterType));
		
		int selectID = -1;
		// Finds the position of the requested value in the same order that was used to label the
		// toggles.
		for (int i = 0; i < enumValues.Length; i++) {
			if ((int)enumValues.GetValue(i) == (int)selectFilterType) {
				selectID = i;
				break;
			}
		}

		togTypes[selectID].value = true;
		// Stored so that the black-market subview, once loaded, can replay a mystery-shop
		// selection.
		mSelectType = selectFilterType;
		if (null != hdlBtnFilterTypeSelected) {
			hdlBtnFilterTypeSelected(selectFilterType);
		}
	}
	
	public List<EventMenuClick.EventMenuItemInfo> GetMenuInfos() {
		List<EventMenuClick.EventMenuItemInfo> menuInfo = new List<EventMenuClick.EventMenuItemInfo>();
		return menuInfo;
	}
	
	public void SetFooterHandler(System.Action<EventMenuFooter.FooterInfo> setFooterHdl) {
	}
	
	public void AfterAttach() {
	}
	
	public bool HasFooter() {
		return false;
	}
	
	public void OnTypeToggleValueChanged()
	{
		int selectIdx = -1;
		// The first toggle that is on wins; if none is on, nothing is reported.
		for (int i = 0; i < togTypes.Length; ++i) {
			if (togTypes[i].value) {
				selectIdx = i;
				break;
			}
		}
		
		if (selectIdx < 0) {
			return;
		}
		
		var enumValues = System.Enum.GetValues(typeof(ItemFilterType));
		ItemFilterType selectType = (ItemFilterType)enumValues.GetValue(selectIdx);
		
		if (null != hdlBtnFilterTypeSelected) {
			hdlBtnFilterTypeSelected(selectType);
		}
	}
	
	void OnMysteryLockClick(GameObject go)
	{
		int level = App.GDSMgr.Getfunction_unlock("mystery_shop").player_level;
		
		Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("player_level", level);
        App.GUIMgr.OpenConfirmation(DI18n.T("popup.blackmarket.need_level", dict), null);
	}
	
	void OnAllianceLockClick(GameObject go)
	{
		bool hasAlliance = false;
		if(hasAlliance)
		{
			App.GUIMgr.OpenConfirmation(DI18n.T("popup.confirm_to_leave_alliance_1"), null);
		}
		else
		{
			App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
		}
	}
	
	void OnAllianceInfoClick(GameObject go)
	{
	}
	
	public void InitSubView()
	{
		App.TaskMgr.Exec(InitSubViewCo());
	}
	
	private IEnumerator InitSubViewCo()
	{
		yield return App.GUIMgr.AddSubviewCoroutine(this, blackMarketViewContainer, GUIViewId.BlackMarketShopView, Vector3.zero, delegate(GUIView child) {
			blackMarketView = child.GetComponent<BlackMarketShopView>();
			// Setting the child inactive and then active leaves it active and runs its OnEnable
			// again.
			child.gameObject.SetActive(false);
			child.gameObject.SetActive(true);

			// If the mystery shop was selected before loading finished, the selection is sent
			// again so the new view can respond.
			if (child != null && mSelectType == ItemFilterType.MysteryShop) {
				if (null != hdlBtnFilterTypeSelected) {
					hdlBtnFilterTypeSelected(mSelectType);
				}
			}
		});
	}
	
	public void InitAllianceShoptGridView(proto_structs.RpAllianceWareBuyTimes allianceBuyTimes)
	{
		// The contribution points and refresh text are updated on every call, even when the buy
		// times are null.
		lblAllianceCont.text = App.ProxyMgr.PlayerProxy.player.playerContributePoints + "";
		lblAllianceShopInfo.text = DI18n.T("dialog.alliance_shop.refresh_time");
		
		if(allianceBuyTimes == null)
		{
			return;
		}
		
		// After the first full setup, only the buy times change. The item list and grid handlers
		// are kept, so the level filter is not applied again.
		if (_inited) {
			_allianceBuyTimes = allianceBuyTimes;
			gvAllianceShopItems.ReloadData();
			return;
		}

		_allianceBuyTimes = allianceBuyTimes;
		// Keeps the wares whose required alliance level the player's alliance meets; with no
		// alliance, the level counts as 1.
		_allianceItems = GDSKit.alliance_shop.Find((GDSKit.alliance_shop allianceShop) => {
			var allianceInfo = App.ProxyMgr.AllianceProxy.allianceInfo;
			var level = allianceInfo != null ? allianceInfo.level : 1;
			return level >= allianceShop.limit_alliance_level;
		});		
		gvAllianceShopItems.getItemCountHandler = () => _allianceItems.Count;
		gvAllianceShopItems.getItemHandler = (int row, int col) => {
			GameObject item = null;
			if (_pool.Count > 0) {
				item = _pool.Dequeue();
			} else {
				item = GameObject.Instantiate(allianceShopItemTemplate) as GameObject;
			}
			
			item.SetActive(true);
			return item;
		};
		
		gvAllianceShopItems.updateItemDataHandler = (GameObject item, int row, int col) => {
			var index = gvAllianceShopItems.RowColToIndex(row, col);
			// List.Find returns null when no purchase record matches the ware id, and that null is
			// passed on to SetData.
			item.GetComponent<AllianceShopItem>().SetData(_allianceItems[index], _allianceBuyTimes.records.Find((proto_structs.AllianceBuyRecord r) => _allianceItems[index].ware_id == r.id));
		};
		
		gvAllianceShopItems.returnItemHandler = (GameObject item, int row, int col) => {
			item.SetActive(false);
			_pool.Enqueue(item);
		};
		_inited = true;
		gvAllianceShopItems.ReloadData();
	}
		
	public void RefreshAllianceShopItems()
	{
		// Re-runs setup with the last stored buy times. If none were ever stored, it only
		// refreshes the labels.
		InitAllianceShoptGridView(_allianceBuyTimes);
	}
	
	public void SetlockState()
	{
		UIEventListener.Get(btnMysteryLock).onClick = OnMysteryLockClick;
		UIEventListener.Get(btnAllianceLock).onClick = OnAllianceLockClick;
		// Each lock button shows while its shop is locked: the mystery lock while the player is
		// below the unlock level, and the alliance lock while the player has no alliance.
		bool mysteryUnlock = (App.ProxyMgr.PlayerProxy.player.level >= App.GDSMgr.Getfunction_unlock("mystery_shop").player_level);
		btnMysteryLock.SetActive(!mysteryUnlock);
		bool allianceLock = App.ProxyMgr.AllianceProxy.HasAlliance();
		btnAllianceLock.SetActive(!allianceLock);
	}
}
