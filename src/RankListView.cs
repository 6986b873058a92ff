/*
 * Shows ranking tables for players and alliances. Each has two sorts, and one camp filter applies
 * across all four tables. Choosing a title rebuilds the sub-filter buttons and picks a default
 * sort. Choosing a sort shows its list root and asks RankListProxy for data with the current camp,
 * and the mediator calls UpdateList when the reply arrives. UpdateList then reloads the visible
 * ListView and fills the own-rank row. The two player lists share one proxy data list and one pool
 * of row objects, and the two alliance lists share another. Init must run first, since it creates
 * the banners and wires the list view callbacks that UpdateList relies on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto_structs;

public class RankListView : GUIView, IEventMenuView {
    /// <summary>
    /// Top-level tab; its lowercased name ("player" or "alliance") is sent as the rank type in
    /// GetRankList.
    /// </summary>
    public enum FilterTitleType {
        Player,
        Alliance
    }

    /// <summary>
    /// Non-negative values double as indices into listRankList and listRootList, so both arrays
    /// need four entries in this order. Lowercased names such as "alliancepower" are sent as the
    /// sort key, so renaming a member changes the request. NONE stops OnSelectCampFilter from
    /// requesting and is skipped when roots are toggled.
    /// </summary>
    public enum PlayerFilterType {
        NONE = -1,
        Power = 0,
        Level = 1,
        AlliancePower = 2,
        AlliancePlaced = 3,

    }

    public UIScrollView scrFilterList;
    public ListView[] listRankList;
    public GameObject[] listRootList;
    public UIToggle tglPlayer;
    public UIToggle tglAlliance;

    public UILabel lblToggleTextPlayerUncheck;
    public UILabel lblToggleTextPlayerCheck;
    public UILabel lblToggleTextAllianceUncheck;
    public UILabel lblToggleTextAllianceCheck;

    public UILabel lblList1Rank;
    public UILabel lblList1Player;
    public UILabel lblList1Camp;
    public UILabel lblList1Alliance;
    public UILabel lblList1Info;

    public UILabel lblList2Rank;
    public UILabel lblList2Player;
    public UILabel lblList2Camp;
    public UILabel lblList2Alliance;
    public UILabel lblList2Info;

    public UILabel lblList1MyRank;
    public UILabel lblList1MyPlayer;
    public UILabel lblList1MyCamp;
    public UILabel lblList1MyAlliance;
    public UILabel lblList1MyInfo;
    public UISprite sprMyCamp1;

    public UILabel lblList2MyRank;
    public UILabel lblList2MyPlayer;
    public UILabel lblList2MyCamp;
    public UILabel lblList2MyAlliance;
    public UILabel lblList2MyInfo;
    public UISprite sprMyCamp2;

    public GameObject bannerRoot1;
    public GameObject bannerRoot2;

    private AllianceBanner objFlag1;
    private AllianceBanner objFlag2;
    public GameObject myInfoRoot1;
    public GameObject myInfoRoot2;

    public UILabel lblList3Rank;
    public UILabel lblList3Alliance;
    public UILabel lblList3Camp;
    public UILabel lblList3Info;

    public UILabel lblList3MyRank;
    public UILabel lblList3MyAlliance;
    public UILabel lblList3MyCamp;
    public UILabel lblList3MyInfo;
    public UISprite sprMyCamp3;

    public GameObject bannerRoot;
    private AllianceBanner objFlag;
    public GameObject allianceMyInfoRoot;

    public UILabel lblList4Rank;
    public UILabel lblList4Alliance;
    public UILabel lblList4Camp;
    public UILabel lblList4Info;

    public UILabel lblList4MyRank;
    public UILabel lblList4MyAlliance;
    public UILabel lblList4MyCamp;
    public UILabel lblList4MyInfo;
    public UISprite sprMyCamp4;

    public GameObject bannerRoot4;
    private AllianceBanner objFlag4;
    public GameObject myInfoRoot4;

    /// <summary>
    /// Toggle 0 means all camps and toggle i selects camp i-1, so both the labels in Init and the
    /// mediator's mapping subtract one.
    /// </summary>
    public UIToggle[] tglCampFilter;
    /// <summary>
    /// -1 means no camp filter; any other value is a camp index into RankListProxy.CampText and
    /// CampIcon.
    /// </summary>
    public int curCampFilter = -1;
    public GameObject filterItemTemplate;
    /// <summary>
    /// Sub-filter buttons currently shown; rebuilt by UpdateFilterItem and scanned by
    /// OnSelectSubFilter to mark the selection.
    /// </summary>
    List<RankFilterItem> filterItemList = new List<RankFilterItem>();
    public GameObject allianceItemTemplate;
    public GameObject itemTemplate;
    public GameObject allianceBannerTemplate;

    public PlayerFilterType curfilterType;
    public FilterTitleType curTitleType;

    static ListView.GetItemCount getPlayerItemCountHandler;
    static ListView.GetItemHeight getPlayerItemHeightHandler;
    static ListView.UpdateItemData updatePlayerItemDataHandler;

    static ListView.GetItemCount getAllianceItemCountHandler;
    static ListView.GetItemHeight getAllianceItemHeightHandler;
    static ListView.UpdateItemData updateAllianceItemDataHandler;

    /// <summary>
    /// Row objects handed back by the player ListViews and reused by getItemHandler, shared by the
    /// Power and Level lists; the alliance pool below works the same way for the two alliance
    /// lists.
    /// </summary>
    private Queue<GameObject> mPlayerItemPool = new Queue<GameObject>();
    private Queue<GameObject> mAllianceItemPool = new Queue<GameObject>();

	/// <summary>
	/// This view has no footer: HasFooter returns false and the handler passed in here is not kept.
	/// </summary>
	public void SetFooterHandler(System.Action<EventMenuFooter.FooterInfo> setFooterHdl)
	{
	}

	public void AfterAttach()
	{
	}
	
	public bool HasFooter()
	{
		return false;
	}

	/// <summary>
	/// Must run before any selection: the banners made here are used by UpdateList, and the
	/// ListView handlers wired at the end are what ReloadData calls.
	/// </summary>
	public void Init()
	{
        UIEventListener.Get(lblList1MyPlayer.gameObject).onClick = OnSelfNameClicked;
        UIEventListener.Get(lblList2MyPlayer.gameObject).onClick = OnSelfNameClicked;
        UIEventListener.Get(lblList3Alliance.gameObject).onClick = OnSelfNameClicked;
        float height = 0;
        initBanner();

        lblList1Rank.text = DI18n.T("common.order");
        lblList1Player.text = DI18n.T("common.player_name");
        lblList1Camp.text = DI18n.T("common.camp");
        lblList1Alliance.text = DI18n.T("common.alliance");
        lblList1Info.text = DI18n.T("common.team_power");

        lblList2Rank.text = DI18n.T("common.order");
        lblList2Player.text = DI18n.T("common.player_name");
        lblList2Camp.text = DI18n.T("common.camp");
        lblList2Alliance.text = DI18n.T("common.alliance");
        lblList2Info.text = DI18n.T("common.level");

        lblList3Rank.text = DI18n.T("common.order");
        lblList3Alliance.text = DI18n.T("common.alliance");
        lblList3Camp.text = DI18n.T("common.camp");
        lblList3Info.text = DI18n.T("alliance.power");

        lblList4Rank.text = DI18n.T("common.order");
        lblList4Alliance.text = DI18n.T("common.alliance");
        lblList4Camp.text = DI18n.T("common.camp");
        lblList4Info.text = DI18n.T("alliance.flag_count");

        lblToggleTextPlayerCheck.text = DI18n.T("common.player");
        lblToggleTextPlayerUncheck.text = DI18n.T("common.player");
        lblToggleTextAllianceCheck.text = DI18n.T("common.alliance");
        lblToggleTextAllianceUncheck.text = DI18n.T("common.alliance");

        int index = 0;
        // Labels both halves of each camp toggle; for example index 0 reads common.all and index 2
        // reads CampText[1], matching camp 1 sent by OnCampToggleChange.
        foreach (var tgl in tglCampFilter)
        {
            GameObject GobjCheck = Utils.FindChild(tgl.gameObject, "sprcheck");
            GameObject GobjCheckLabel = Utils.FindChild(GobjCheck, "Label");
            GameObject GobjUncheck = Utils.FindChild(tgl.gameObject, "spruncheck");
            GameObject GobjUncheckLabel = Utils.FindChild(GobjUncheck, "Label");
            UILabel labelCheck = GobjCheckLabel.GetComponent<UILabel>();
            UILabel labelUncheck = GobjUncheckLabel.GetComponent<UILabel>();
            if (index != 0)
            {
                labelCheck.text = DI18n.T(RankListProxy.CampText[index - 1]);
                labelUncheck.text = DI18n.T(RankListProxy.CampText[index - 1]);
            }
            else {
                labelCheck.text = DI18n.T("common.all");
                labelUncheck.text = DI18n.T("common.all");
            }
            index++;
        }

        // Each call clears the shared proxy list and wires one ListView, so the lists stay empty
        // until the first reply arrives.
        InitPlayerList(PlayerFilterType.Power);
        InitPlayerList(PlayerFilterType.Level);
        InitAllianceList(PlayerFilterType.AlliancePower);
        InitAllianceList(PlayerFilterType.AlliancePlaced);
        // Starts with no camp filter, so the first OnSelectTitle requests every camp.
        curCampFilter = -1;
    }

    /// <summary>
    /// Replaces the sub-filter buttons for curTitleType with two fresh instances stacked downward
    /// from the top of the scroll view.
    /// </summary>
    public void UpdateFilterItem()
    {
        Utils.DestroyAllChildren(scrFilterList.gameObject);

        float height = 0;
        // Cleared along with the destroyed children, so OnSelectSubFilter only touches the live
        // buttons.
        filterItemList.Clear();

        if (curTitleType == FilterTitleType.Player)
        {
            GameObject obj = GameObject.Instantiate(filterItemTemplate) as GameObject;
            RankFilterItem item = obj.GetComponent<RankFilterItem>();
            item.SetData(DI18n.T("common.team_power"), RankListView.PlayerFilterType.Power, this);
            GUIAnchor anchor = obj.GetComponent<GUIAnchor>();
            // Each item sits at the running offset, which then drops by that item's height; with
            // 60-unit items the two land at 0 and -60.
            anchor.Position = new Vector2(0, height);
            height -= anchor.Height;
            Utils.AddChildAndReset(scrFilterList.gameObject, item.gameObject);
            filterItemList.Add(item);

            obj = GameObject.Instantiate(filterItemTemplate) as GameObject;
            item = obj.GetComponent<RankFilterItem>();
            item.SetData(DI18n.T("common.level"), RankListView.PlayerFilterType.Level, this);
            anchor = obj.GetComponent<GUIAnchor>();
            anchor.Position = new Vector2(0, height);
            height -= anchor.Height;
            Utils.AddChildAndReset(scrFilterList.gameObject, item.gameObject);
            filterItemList.Add(item);
        }
        else if (curTitleType == FilterTitleType.Alliance)
        {
            GameObject obj = GameObject.Instantiate(filterItemTemplate) as GameObject;
            RankFilterItem item = obj.GetComponent<RankFilterItem>();
            item.SetData(DI18n.T("alliance.power"), RankListView.PlayerFilterType.AlliancePower, this);
            GUIAnchor anchor = obj.GetComponent<GUIAnchor>();
            anchor.Position = new Vector2(0, height);
            height -= anchor.Height;
            Utils.AddChildAndReset(scrFilterList.gameObject, item.gameObject);
            filterItemList.Add(item);

            obj = GameObject.Instantiate(filterItemTemplate) as GameObject;
            item = obj.GetComponent<RankFilterItem>();
            item.SetData(DI18n.T("alliance.flag_count"), RankListView.PlayerFilterType.AlliancePlaced, this);
            anchor = obj.GetComponent<GUIAnchor>();
            anchor.Position = new Vector2(0, height);
            height -= anchor.Height;
            Utils.AddChildAndReset(scrFilterList.gameObject, item.gameObject);
            filterItemList.Add(item);
        }

        // Scrolls back to the start after the contents changed.
        scrFilterList.ResetPosition();
    }

    /// <summary>
    /// Sets the tab, rebuilds its sub-filters and selects the tab's first sort, which sends a
    /// request. The rebuild comes before the selection so that the new buttons receive the
    /// highlight.
    /// </summary>
    public void OnSelectTitle(FilterTitleType filterType)
    {
        curTitleType = filterType;
        UpdateFilterItem();

        switch (filterType)
        {
            case FilterTitleType.Player:
                OnSelectSubFilter(PlayerFilterType.Power);
                break;
            case FilterTitleType.Alliance:
                OnSelectSubFilter(PlayerFilterType.AlliancePower);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Marks the chosen sub-filter button, shows only the matching list root, and re-requests data
    /// with the current camp.
    /// </summary>
    public void OnSelectSubFilter(PlayerFilterType filter)
    {
        curfilterType = filter;

        foreach (var item in filterItemList) {
            item.Select(filter == item.filterType);
        }
            
        // Enum values are used as indices into listRootList; NONE (-1) has no root and is skipped.
        foreach (var item in System.Enum.GetValues(typeof(PlayerFilterType)))
        {
            var index = (int)item;
            if(index>=0)
                listRootList[index].gameObject.SetActive(filter == (PlayerFilterType)item);
        }

        // Reuses the stored camp, so switching sort keeps the camp filter.
        OnSelectCampFilter(curCampFilter);
    }

    /// <summary>
    /// Stores the camp and, unless no sort is chosen, asks the proxy for that ranking; the reply
    /// returns through the mediator as UpdateList. Example: title Player, sort Level and camp -1
    /// send ("player", "level", "all"), while camp 2 sends "2" as the last argument.
    /// </summary>
    public void OnSelectCampFilter(int campFilter) {
        curCampFilter = campFilter;
        if (curfilterType != PlayerFilterType.NONE)
        {
            string camp = "all";
            if (curCampFilter >= 0) {
                camp = curCampFilter.ToString();
            }
            App.ProxyMgr.RankListProxy.GetRankList(curTitleType.ToString().ToLower(), curfilterType.ToString().ToLower(), camp);
        }
    }

    /// <summary>
    /// Called after data arrives: reloads the ListView for the current sort from the proxy lists
    /// and fills the matching own-rank row from MyRank or MyAllianceRankInfo. The row is hidden
    /// when the proxy has no own entry.
    /// </summary>
    public void UpdateList()
    {
        // The enum value indexes listRankList, so curfilterType must not be NONE here.
        listRankList[(int)curfilterType].ReloadData();
        listRankList[(int)curfilterType].ResetPosition();
        if (curfilterType == PlayerFilterType.Power) {
            RpPlayerRankInfo obj = App.ProxyMgr.RankListProxy.MyRank;
            if (obj != null)
            {
                lblList1MyRank.text = obj.rank.ToString();
                lblList1MyPlayer.text = obj.name;
                lblList1MyInfo.text = obj.info.ToString();
                lblList1MyAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(obj.allianceTag, obj.allianceName);
                // obj.camp indexes CampText and CampIcon directly, with no offset, unlike the
                // toggle position, which is offset by one.
                lblList1MyCamp.text = DI18n.T(RankListProxy.CampText[obj.camp]);
                objFlag1.SetFlagStr(obj.allianceFlag);
                sprMyCamp1.spriteName = RankListProxy.CampIcon[obj.camp];
                // The own row shows only when no camp filter is set or the filter equals the
                // player's camp.
                myInfoRoot1.gameObject.SetActive(curCampFilter == -1 ||  curCampFilter == obj.camp);
            }
            else {
                myInfoRoot1.gameObject.SetActive(false);
            }
        }
        else if (curfilterType == PlayerFilterType.Level)
        {
            RpPlayerRankInfo obj = App.ProxyMgr.RankListProxy.MyRank;
            if (obj != null)
            {
                lblList2MyRank.text = obj.rank.ToString();
                lblList2MyPlayer.text = obj.name;
                lblList2MyInfo.text = obj.info.ToString();
                lblList2MyAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(obj.allianceTag, obj.allianceName);
                lblList2MyCamp.text = DI18n.T(RankListProxy.CampText[obj.camp]);
                objFlag2.SetFlagStr(obj.allianceFlag);
                sprMyCamp2.spriteName = RankListProxy.CampIcon[obj.camp];
                myInfoRoot2.gameObject.SetActive(curCampFilter == -1 || curCampFilter == obj.camp);
            }
            else {
                myInfoRoot2.gameObject.SetActive(false);
            }
        }
        else if (curfilterType == PlayerFilterType.AlliancePower)
        {
            AllianceRankInfo obj = App.ProxyMgr.RankListProxy.MyAllianceRankInfo;
            // Needs both an own-alliance ranking entry and current alliance membership.
            if (obj != null && App.ProxyMgr.AllianceProxy.HasAlliance())
            {
                // The camp check compares against the player's campType, while the labels below
                // use the alliance entry's camp.
                if (curCampFilter == -1 || curCampFilter == (int)App.ProxyMgr.PlayerProxy.player.campType)
                {
                    allianceMyInfoRoot.SetActive(true);
                    lblList3MyRank.text = obj.rank.ToString();
                    lblList3MyInfo.text = obj.info.ToString();
                    lblList3MyAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(obj.tag, obj.name);
                    lblList3MyCamp.text = DI18n.T(RankListProxy.CampText[obj.camp]);
                    sprMyCamp3.spriteName = RankListProxy.CampIcon[obj.camp];
                    objFlag.SetFlagStr(obj.flag);
                    allianceMyInfoRoot.SetActive(true);
                }
                else {
                    allianceMyInfoRoot.SetActive(false);
                }
            }
            else
            {
                allianceMyInfoRoot.SetActive(false);
            }
        }
		else if (curfilterType == PlayerFilterType.AlliancePlaced)
		{
			AllianceRankInfo obj = App.ProxyMgr.RankListProxy.MyAllianceRankInfo;
			if (obj != null && App.ProxyMgr.AllianceProxy.HasAlliance())
			{
				// Same rule as the alliance power row, applied to myInfoRoot4 and the fourth
				// banner.
				if (curCampFilter == -1 || curCampFilter == (int)App.ProxyMgr.PlayerProxy.player.campType)
				{
					myInfoRoot4.SetActive(true);
					lblList4MyRank.text = obj.rank.ToString();
					lblList4MyInfo.text = obj.info.ToString();
					lblList4MyAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(obj.tag, obj.name);
					lblList4MyCamp.text = DI18n.T(RankListProxy.CampText[obj.camp]);
					sprMyCamp4.spriteName = RankListProxy.CampIcon[obj.camp];
					objFlag4.SetFlagStr(obj.flag);
				}
				else
				{
					myInfoRoot4.SetActive(false);
				}
			}
			else
			{
				myInfoRoot4.SetActive(false);
			}
		}
    }

    /// <summary>
    /// Wires one alliance ListView to AllianceRankList.rankList, which both alliance lists read,
    /// and to the shared alliance pool. Rows come from the pool when possible, and a new row gets
    /// its banner created once at instantiation, so pooled rows keep it.
    /// </summary>
    public void InitAllianceList(PlayerFilterType filterType) {
        // Empties the shared data, so the first ReloadData below shows no rows.
        App.ProxyMgr.RankListProxy.AllianceRankList.rankList.Clear();
        ListView listView = listRankList[(int)filterType];
        // Unity's object bool check: an unassigned or destroyed ListView skips all wiring.
        if (listView)
        {
            listView.getItemHandler =
                delegate(int index) {
                    GameObject obj = null;
                    if (mAllianceItemPool.Count > 0)
                    {
                        obj = mAllianceItemPool.Dequeue();
                    }
                    else
                    {
                        obj = GameObject.Instantiate(allianceItemTemplate) as GameObject;
                        RankAllianceInfoItem item = obj.GetComponent<RankAllianceInfoItem>();
                        item.InitBanner();
                    }
                    obj.SetActive(true);
                    return obj;
                };

            // Hidden rows go back into the pool for getItemHandler to reuse.
            listView.returnItemHandler = delegate(GameObject item, int index)
            {
                item.SetActive(false);
                mAllianceItemPool.Enqueue(item);
                RankAllianceInfoItem objInfo = item.GetComponent<RankAllianceInfoItem>();
            };

            listView.getItemCountHandler =
                delegate() {
                    return App.ProxyMgr.RankListProxy.AllianceRankList.rankList.Count;
                };

            // Every row is 66 units tall, whatever its index.
            listView.getItemHeightHandler =
                delegate(int index) {
                    return 66;
                };

            // index comes from the ListView and stays below the count returned above, which reads
            // the same list.
            listView.updateItemDataHandler =
                delegate(GameObject item, int index) {
                    RankAllianceInfoItem itemView = item.GetComponent<RankAllianceInfoItem>();
                    itemView.SetData(App.ProxyMgr.RankListProxy.AllianceRankList.rankList[index]);
                };
            listView.ReloadData();
        }
    }

    /// <summary>
    /// Creates each of the four own-row banners once from the template under its root; the null
    /// checks make repeat calls do nothing.
    /// </summary>
    public void initBanner()
    {
        if (objFlag == null) {
            GameObject obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
            objFlag = obj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot, objFlag.gameObject);
        }

        if (objFlag4 == null) {
            GameObject obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
            objFlag4 = obj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot4, objFlag4.gameObject);
        }

        if (objFlag1 == null)
        {
            GameObject obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
            objFlag1 = obj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot1, obj);
        }

        if (objFlag2 == null) {
            GameObject obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
            objFlag2 = obj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot2, obj);
        }
    }

    /// <summary>
    /// Player counterpart of InitAllianceList, using PlayerRankList.rankList and mPlayerItemPool.
    /// </summary>
    public void InitPlayerList(PlayerFilterType filterType)
    {
        App.ProxyMgr.RankListProxy.PlayerRankList.rankList.Clear();
        ListView listView = listRankList[(int)filterType];
        if (listView)
        {
            listView.getItemHandler =
                delegate(int index) {
                    GameObject obj = null;
                    if (mPlayerItemPool.Count > 0)
                    {
                        obj = mPlayerItemPool.Dequeue();
                    }
                    else
                    {
                        obj = GameObject.Instantiate(itemTemplate) as GameObject;
                        RankInfoItem item = obj.GetComponent<RankInfoItem>();
                        // The click handler and listener are attached only when a row is first
                        // made; pooled rows keep them and are not rewired on reuse.
                        item.hdlOnPlayerNameClicked = OnPlayerNameClicked;
                        item.AddListener();
                    }
                    obj.SetActive(true);
                    return obj;
                };

            listView.returnItemHandler =
                delegate(GameObject item, int index) {
                    item.SetActive(false);
                    mPlayerItemPool.Enqueue(item);
                    RankInfoItem itemView = item.GetComponent<RankInfoItem>();
                };

            listView.getItemCountHandler =
                delegate() {
                    return App.ProxyMgr.RankListProxy.PlayerRankList.rankList.Count;
                };

            listView.getItemHeightHandler =
                delegate(int index) {
                    return 66;
                };

            listView.updateItemDataHandler =
                delegate(GameObject item, int index) {
                    RankInfoItem itemView = item.GetComponent<RankInfoItem>();
                    itemView.SetData(App.ProxyMgr.RankListProxy.PlayerRankList.rankList[index]);
                };
            listView.ReloadData();
        }
    }

    /// <summary>
    /// Row name click: opens the operation dialog for that row's player id.
    /// </summary>
    void OnPlayerNameClicked(string playerId)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
    }

    /// <summary>
    /// The own-row click ignores the clicked object and opens the local player's info dialog.
    /// </summary>
    private void OnSelfNameClicked(GameObject obj)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, App.ProxyMgr.PlayerProxy.playerId);
    }

}
