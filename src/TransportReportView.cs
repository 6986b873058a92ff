/*
 * Fills a mail view that describes a resource transport between two players. Each side shows its
 * portrait, level, camp, name, alliance banner and city coordinate, and food, wood and silver
 * appear as drop items. Banner and drop item prefabs load asynchronously in Init, and SetData may
 * run before or after they arrive. Both the load callbacks and SetData call UpdateBanner and
 * UpdateDropItems, which apply stored values only once the objects exist and the data is set.
 * SetCoordModel must run before SetData, because SetData writes to the coordinate objects it
 * creates.
 */
using proto_structs;
using System.Collections.Generic;
using UnityEngine;

public class TransportReportView : GUIView
{
    string mLeftPlayerId;
    string mRightPlayerId;

    AllianceBanner mLeftPlayerFlag;
    AllianceBanner mRightPlayerFlag;

    BattleReportCoord mLeftCoord;
    BattleReportCoord mRightCoord;

    GameObject mBattleCoordModel;

    public UILabel lblTitleSuccessTips;

    public UILabel lblTransportTime;
    public UILabel lblTitleSuccess;

    public GameObject objLeftArrow;
    public GameObject objRightArrow;

    public UISprite leftPlayerIcon;
    public UISprite leftCampIcon;
    public UILabel leftPlayerLevel;
    public UILabel leftPlayerName;
    public GameObject leftPlayerFlagRoot;
    public GameObject leftCoordAnchor;

    public UISprite rightPlayerIcon;
    public UISprite rightCampIcon;
    public UILabel rightPlayerLevel;
    public UILabel rightPlayerName;
    public GameObject rightPlayerFlagRoot;
    public GameObject rightCoordAnchor;

    public UISprite arrowLeftToRight;
    public UISprite arrowRightToLeft;

    public UILabel lblReportInfo;

    /// <summary>
    /// Three slots for food, wood and silver, which the DropItem load callback fills under the
    /// matching objItem parents.
    /// </summary>
    private DropItem[] mDropItems = new DropItem[3];
    public GameObject[] objItem;

    string mLeftBannerFlagStr = string.Empty;
    string mRightBannerFlagStr = string.Empty;

    /// <summary>
    /// A value of -1 means no transport data yet, and UpdateDropItems waits until all three are
    /// set.
    /// </summary>
    int mFood = -1;
    int mWood = -1;
    int mSilver = -1;

    public Color colCoord;

    public void Init()
    {
        // One loaded prefab yields two banner instances, one under each flag root.
        App.ResMgr.LoadAsync<GameObject>(this, "AllianceBanner", new ResMgr.OnAssetLoadedSuccess<GameObject>((obj) =>
        {
            var left = GameObject.Instantiate(obj) as GameObject;
            mLeftPlayerFlag = left.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(leftPlayerFlagRoot, mLeftPlayerFlag.gameObject);

            var right = GameObject.Instantiate(obj) as GameObject;
            mRightPlayerFlag = right.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(rightPlayerFlagRoot, mRightPlayerFlag.gameObject);

            UpdateBanner();
        }), null);

        App.ResMgr.LoadAsync<GameObject>(this, "DropItem", new ResMgr.OnAssetLoadedSuccess<GameObject>((obj) =>
        {
            // objItem needs at least as many entries as mDropItems.
            for (int i = 0; i < mDropItems.Length; i++)
            {
                mDropItems[i] = (GameObject.Instantiate(obj) as GameObject).GetComponent<DropItem>();
                Utils.AddChildAndReset(objItem[i], mDropItems[i].gameObject);
            }

            UpdateDropItems();
        }), null);
    }

    /// <summary>
    /// Each asset is unloaded only if its load callback ran, judged by the instances it created.
    /// </summary>
    void OnDestroy()
    {
        if (HasDropItemLoaded())
        {
            App.ResMgr.Unload("DropItem", typeof(GameObject));
        }

        if (mLeftPlayerFlag != null || mRightPlayerFlag != null)
        {
            App.ResMgr.Unload("AllianceBanner", typeof(GameObject));
        }
    }

    public void SetCoordModel(GameObject coordModel)
    {
        mBattleCoordModel = coordModel;

        mLeftCoord = InstanctiateCoordObject(leftCoordAnchor);
        mRightCoord = InstanctiateCoordObject(rightCoordAnchor);
    }

    /// <summary>
    /// Applies the stored flag string to each banner that exists; an empty string leaves the banner
    /// untouched.
    /// </summary>
    void UpdateBanner()
    {
        if (mLeftPlayerFlag != null && !string.IsNullOrEmpty(mLeftBannerFlagStr))
        {
            mLeftPlayerFlag.SetFlagStr(mLeftBannerFlagStr);
        }

        if (mRightPlayerFlag != null && !string.IsNullOrEmpty(mRightBannerFlagStr))
        {
            mRightPlayerFlag.SetFlagStr(mRightBannerFlagStr);
        }
    }

    /// <summary>
    /// True only when every slot holds a created DropItem.
    /// </summary>
    bool HasDropItemLoaded()
    {
        if (mDropItems.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < mDropItems.Length; i++)
        {
            if (mDropItems[i] == null)
            {
                return false;
            }
        }

        return true;
    }

    void UpdateDropItems()
    {
        if (!HasDropItemLoaded())
        {
            return;
        }

        if (mFood < 0 || mWood < 0 || mSilver < 0)
        {
            return;
        }

        mDropItems[0].SetData(RewardParse.GetResourceDropItem(ItemType.ITEM_FOOD, mFood, DropItemVO.DropStyle.CountBelowIcon));
        mDropItems[1].SetData(RewardParse.GetResourceDropItem(ItemType.ITEM_WOOD, mWood, DropItemVO.DropStyle.CountBelowIcon));
        mDropItems[2].SetData(RewardParse.GetResourceDropItem(ItemType.ITEM_SILVER, mSilver, DropItemVO.DropStyle.CountBelowIcon));
    }

    /// <summary>
    /// When the local player is the sender, they are shown on the left with objRightArrow.
    /// Otherwise the recipient goes on the left, the sender on the right, and objLeftArrow is
    /// shown.
    /// </summary>
    public void SetData(MailVo mailVO)
    {
        TransportReportContent transport = mailVO.ReportContent.transportContent;
        // The bracketed hex codes are NGUI inline colors that set the sender name apart from the
        // translated title.
        lblTitleSuccessTips.text = "[fff8ca]" + transport.fromPlayer.playerName + "   [c4b596]" + DI18n.T("report.transport_from_title");
        // The creation time is turned into seconds elapsed before it is formatted.
        lblTransportTime.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(mailVO.createdAt));

        RpPlayerInfo left = null;
        RpPlayerInfo right = null;
        if (transport.fromPlayer.playerId == App.ProxyMgr.PlayerProxy.playerId)
        {
            left = transport.fromPlayer;
            right = transport.toPlayer;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("target_playername", transport.toPlayer.playerName);
            lblTitleSuccess.text = DI18n.T("report.transport_from_title");
            lblReportInfo.text = DI18n.T("report.transport_arrived", dic);

            Utils.SetActive(objLeftArrow, false);
            Utils.SetActive(objRightArrow, true);
        }
        else
        {
            left = transport.toPlayer;
            right = transport.fromPlayer;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("playername", transport.fromPlayer.playerName);
            lblTitleSuccess.text = DI18n.T("report.transport_to_title");
            lblReportInfo.text = DI18n.T("report.transport_received", dic);

            Utils.SetActive(objLeftArrow, true);
            Utils.SetActive(objRightArrow, false);
        }
        
        mLeftPlayerId = left.playerId;
        leftPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, left.playerIcon);
        leftPlayerLevel.text = left.playerLevel.ToString();
        // Camp is cast to int to index the CampIcon table.
        leftCampIcon.spriteName = RankListProxy.CampIcon[(int)left.camp];

        // With an alliance flag the name gets a tag prefix, so tag ABC and name Bob show as
        // [ABC]Bob, and the flag string is stored for UpdateBanner.
        if (!string.IsNullOrEmpty(left.allianceFlag))
        {
            mLeftBannerFlagStr = left.allianceFlag;
            leftPlayerName.text = "[" + left.allianceTag + "]" + left.playerName;
        }
        else
        {
            leftPlayerName.text = left.playerName;
        }

        mLeftCoord.SetData(new Coord((int)left.cityX, (int)left.cityY), colCoord);

        mRightPlayerId = right.playerId;
        rightPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, right.playerIcon);
        rightPlayerLevel.text = right.playerLevel.ToString();
        rightCampIcon.spriteName = RankListProxy.CampIcon[(int)right.camp];

        if (!string.IsNullOrEmpty(right.allianceFlag))
        {
            mRightBannerFlagStr = right.allianceFlag;
            rightPlayerName.text = "[" + right.allianceTag + "]" + right.playerName;
        }
        else
        {
            rightPlayerName.text = right.playerName;
        }

        mRightCoord.SetData(new Coord((int)right.cityX, (int)right.cityY), colCoord);

        // Amounts are cast to int and stored before UpdateDropItems, which also runs when the
        // DropItem prefab finishes loading.
        mFood = (int)transport.food;
        mWood = (int)transport.wood;
        mSilver = (int)transport.silver;

        UpdateBanner();
        UpdateDropItems();
    }

    /// <summary>
    /// Replaces anything under the anchor with a fresh copy of the coordinate model, so repeated
    /// SetCoordModel calls do not stack objects.
    /// </summary>
    BattleReportCoord InstanctiateCoordObject(GameObject anchor)
    {
        GameObject go = GameObject.Instantiate(mBattleCoordModel) as GameObject;
        go.SetActive(true);

        Utils.DestroyAllChildren(anchor);
        Utils.AddChildAndReset(anchor, go);
        go.GetComponent<GUIAnchor>().SetDirty();

        BattleReportCoord ret = go.GetComponent<BattleReportCoord>();
        // Clicking a coordinate expands the console menu, closes the Report dialog without its
        // close callback, restores the main chrome and moves the map to that coordinate.
        ret.onClickHandler = (Coord c) => {
            App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();

            GUIMgr.GUIDialogCloseRequest rc = new GUIMgr.GUIDialogCloseRequest();
            rc.dialogId = GUIDialogId.Report;
            rc.ignoreCloseCallback = true;
            App.GUIMgr.CloseDialog(rc);
            App.GUIMgr.MainChrome.ResumeFromHide();
            App.ProxyMgr.MapProxy.MoveTo(c, null);
        };
        return ret;
    }

    public void OnLeftPlayerIconClicked()
    {
        OnPlayerSelect(mLeftPlayerId);
    }

    public void OnRightPlayerIconClicked()
    {
        OnPlayerSelect(mRightPlayerId);
    }

    /// <summary>
    /// Selecting the local player opens the MainChromCore dialog and any other id opens PlayerInfo;
    /// both dialogs receive the id.
    /// </summary>
    void OnPlayerSelect(string playerId)
    {
        App.GUIMgr.OpenDialog(App.ProxyMgr.PlayerProxy.playerId == playerId ? GUIDialogId.MainChromCore : GUIDialogId.PlayerInfo, playerId);
    }
}
