/*
 * Fills the gather-resource report page from a mail's gather report. It shows the header time, the
 * time spent, the amount carried, the resource tile with its level, name and coordinate, and the
 * gathering player's name, level, icon, camp and alliance banner. Each child widget is created on
 * first use and reused by later SetData calls. SetCoordModel must supply the coordinate template
 * before SetData, since both coordinate widgets are cloned from it.
 */
using System;
using UnityEngine;

public class ResourceReportView : GUIView
{
    #region inspector
    public UILabel lblHeaderSubject;
    public UILabel lblHeaderGatherTime;

    public GameObject itemTarget;
    public UILabel lblFixHijackTime;
    public UILabel lblHijackTime;
    public UILabel lblResourceInfo;

    public UILabel lblResourceLevel;
    public UILabel lblResourceBuildName;
    public Transform resourceIconTarget;
    public GameObject resourceCoordTarget;

    public UISprite sprPlayerIcon;
    public UISprite sprPlayerCamp;
    public UILabel lblPlayerName;
    public UILabel lblPlayerlevel;
    public GameObject bannerTarget;
    public GameObject playerCoordTarget;

    public DropItem dropItemTemplate;
    public GameObject allianceBannerTemplate;
    #endregion

    /// <summary>
    /// Template for both coordinate widgets; CreateCoord instantiates it, so it has to be set
    /// before the first SetData.
    /// </summary>
    private GameObject battleCoordModel;
    private DropItem mHijickItem;

    private BattleReportCoord mResourceCoord;
    private BattleReportCoord mPlayerCoord;
    private AllianceBanner mAlliBanner;

    void Start()
    {
        lblHeaderSubject.text = DI18n.T("report.gather_resource");
        lblResourceInfo.text = DI18n.T("report.gather_squad");
    }

    public void SetCoordModel(GameObject model)
    {
        battleCoordModel = model;
    }

    public void SetData(MailVo mailVO)
    {
        RefreshHeader(mailVO.ReportContent.gatherReportContent);
        RefreshHijackInfo(mailVO.ReportContent.gatherReportContent);
        RefreshResourceInfo(mailVO.ReportContent.gatherReportContent);
        RefreshPlayerInfo(mailVO.ReportContent.gatherReportContent.playerInfo);
    }

    private void RefreshHijackInfo(proto_structs.GatherReportContent _gatherReport)
    {
        lblFixHijackTime.text = DI18n.T("report.gather_time_used") + ":";
        lblFixHijackTime.GetComponent<GUIAnchor>().SetDirty();

        // The time used is endAt minus startAt, cast to int; for example startAt 1000 and endAt
        // 4600 pass 3600.
        lblHijackTime.text = TimeFormatter.FormatH2M2S2Trim((int)(_gatherReport.endAt-_gatherReport.startAt));

        // The drop item is cloned once, activated explicitly and parented under itemTarget; later
        // calls only update its data.
        if(mHijickItem == null) {
            mHijickItem = ((GameObject)GameObject.Instantiate(dropItemTemplate.gameObject)).GetComponent<DropItem>();
            Utils.SetActive(mHijickItem.gameObject, true);
            Utils.AddChildAndReset(itemTarget, mHijickItem.gameObject, true, true);
        }
        // These defaults cover resource types without a case, so the drop then shows the food item
        // with a count of 0.
        proto_structs.ItemType itemType = proto_structs.ItemType.ITEM_FOOD;
        int count = 0;
        switch(_gatherReport.resourceType)
        {
        case proto_structs.ResourceType.RES_FOOD:
            itemType = proto_structs.ItemType.ITEM_FOOD;
            // Only the hijack amount matching the gathered resource type is shown, cast to int.
            count = (int)_gatherReport.hijackInfo.food;
            break;
        case proto_structs.ResourceType.RES_WOOD:
            itemType = proto_structs.ItemType.ITEM_WOOD;
            count = (int)_gatherReport.hijackInfo.wood;
            break;
        case proto_structs.ResourceType.RES_SILVER:
            itemType = proto_structs.ItemType.ITEM_SILVER;
            count = (int)_gatherReport.hijackInfo.silver;
            break;
        default:
            break;
        }
        mHijickItem.SetData(RewardParse.GetResourceDropItem(itemType, count, DropItemVO.DropStyle.CountBelowIcon));
    }

    private void RefreshHeader(proto_structs.GatherReportContent gatherReport)
    {
        lblHeaderGatherTime.text = TimeFormatter.TimeStampToUTC((ulong)gatherReport.startAt);
    }

    private void RefreshPlayerInfo(proto_structs.RpPlayerInfo playerInfo)
    {
        if(mPlayerCoord == null) {
            mPlayerCoord = CreateCoord();
            Utils.AddChildAndReset(playerCoordTarget, mPlayerCoord.gameObject, true, true);
        }
        string allianceTag = string.Empty;
        // Tag and banner appear only for alliance members; the banner is created once and is
        // hidden for players without an alliance.
        if(AllianceProxy.HasAlliance(playerInfo.allianceId)) {
            if(mAlliBanner == null) {
                GameObject go = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
                mAlliBanner = go.GetComponent<AllianceBanner>();
                Utils.AddChildAndReset(bannerTarget.gameObject, mAlliBanner.gameObject, true, true);
            }
            Utils.SetActive(mAlliBanner.gameObject, true);
            mAlliBanner.SetFlagStr(playerInfo.allianceFlag);
            allianceTag = "[" + playerInfo.allianceTag + "]";
        }
        else if(mAlliBanner != null) {
            Utils.SetActive(mAlliBanner.gameObject, false);
        }
        
        mPlayerCoord.SetData(new Coord((int)playerInfo.cityX, (int)playerInfo.cityY));
        mPlayerCoord.SetFontSize(false);
        lblPlayerName.text = allianceTag + playerInfo.playerName;
        lblPlayerlevel.text = playerInfo.playerLevel.ToString();
        sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, playerInfo.playerIcon);
        // The camp enum value is used directly as an index into the camp icon table.
        sprPlayerCamp.spriteName = RankListProxy.CampIcon[(int)playerInfo.camp];
    }

    private void RefreshResourceInfo(proto_structs.GatherReportContent gatherReport)
    {
        Coord coord = new Coord((int)gatherReport.X, (int)gatherReport.Y);
        MapTileVO tileVO = App.ProxyMgr.MapProxy.GetTile(coord);
        string shellName = "MapTileResourceShell";
        // Built from the enum name and level: RES_WOOD at level 3 gives
        // "MapTileResourceShell_RES_WOOD_3". The shell instance is named this so a later report
        // with the same type and level can keep it.
        string iconName = shellName + "_" + gatherReport.resourceType + "_" + gatherReport.resourceLevel;

        bool needInstIcon = true;
        // Only the first child is checked; a child whose name does not match the resource type
        // and level is destroyed and a new shell is built.
        if(resourceIconTarget.childCount > 0) {
            Transform trans = resourceIconTarget.GetChild(0);
            if(trans.name != iconName) {
                // Destroy takes effect at the end of the frame, so the outdated shell is still a
                // child when the new one is added in this same call.
                UnityEngine.Object.Destroy(trans.gameObject);
            }
            else {
                needInstIcon = false;
            }
        }
        if(needInstIcon) {
            MapTileShellBase shell = App.MapTileLoader.GetMapTile(shellName);
            // The part also depends on the camp type of the tile the map proxy currently holds at
            // that coordinate, not only on the report data.
            string resourcePart = MapPrefabDef.GetMapTileResourcePfbNameByLevel(tileVO.campType, gatherReport.resourceType, gatherReport.resourceLevel);
            GameObject part = App.MapTileLoader.GetMapTilePart(resourcePart);
            // If the shell is not found no icon is added, and any mismatched shell has already
            // been destroyed above.
            if(shell != null) {
                MapTileShellBase newShellBase = UnityEngine.Object.Instantiate(shell) as MapTileShellBase;
                GameObject newPart = UnityEngine.Object.Instantiate(part) as GameObject;
                newShellBase.name = iconName;
                newShellBase.AttachPart(newPart);
                newShellBase.ShowInUi();
                Utils.MatchSortingOrder(1, newShellBase.gameObject);
                Utils.AddChildAndReset(resourceIconTarget.gameObject, newShellBase.gameObject, true, true);
            }
        }

        if(mResourceCoord == null) {
            mResourceCoord = CreateCoord();
            Utils.AddChildAndReset(resourceCoordTarget, mResourceCoord.gameObject, true, true);
        }

        mResourceCoord.SetData(coord);
        mResourceCoord.SetFontSize(false);

        lblResourceLevel.text = gatherReport.resourceLevel.ToString();
        lblResourceBuildName.text = DI18n.T(MapProxy.GetMapResourceNameKey(gatherReport.resourceType, gatherReport.resourceLevel));
        lblResourceBuildName.GetComponent<GUIAnchor>().SetDirty();
    }

    private BattleReportCoord CreateCoord()
    {
        BattleReportCoord coord;
        GameObject go = (GameObject)GameObject.Instantiate(battleCoordModel);
        go.SetActive(true);
        coord = go.GetComponent<BattleReportCoord>();
        // A click invokes the console menu's expand action and closes the report dialog without
        // running its close callback. It then restores the main chrome and moves the map to the
        // clicked coordinate.
        coord.onClickHandler = delegate(Coord c) {
            App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
            GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
            request.dialogId = GUIDialogId.Report;
            request.ignoreCloseCallback = true;
            App.GUIMgr.CloseDialog(request);
            App.GUIMgr.MainChrome.ResumeFromHide();
            App.ProxyMgr.MapProxy.MoveTo(c);
        };
        return coord;
    }
}
