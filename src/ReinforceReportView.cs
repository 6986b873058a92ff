/*
 * Shows a reinforcement report mail: subject, time, target and source coordinates, the outcome
 * text and colour, the reinforcing player's identity and alliance banner, and the marching team's
 * power and unit group. SetData stores the mail, then refreshes the header, player and team from
 * its reinforce content. The coordinate model must be set beforehand, or no coordinates are
 * created. Widgets are created on first use and reused after that; the banner prefab is loaded
 * asynchronously by name and unloaded in OnDestroy.
 */
using UnityEngine;
using proto_structs;

public class ReinforceReportView : GUIView
{
    public UILabel      lblHeaderSubject;
	public UILabel		lblHeaderTime;
    public UILabel      lblFixAt;
    public UILabel      lblAt;
    public GameObject   targetCoordAnchor;
    public GameObject   fromPlayerCoordAnchor;
    public Color        colCoord;
    // Top
	public Color		resultBgWinColor;
	public Color		resultBgLoseColor;

	public SymmetrySprite sprBg;
    public UISprite     sprPlayerIcon;
    public UISprite     sprCamp;
	public UILabel		lblPlayerName;
    public UILabel      lblPlayerlevel;
    public UILabel		lblAllianceName;
    public UILabel		lblFixTeamPower;
    public UILabel		lblTeamPower;
    public Transform    anchTarget;
    public GameObject   unitGroupTarget;
    public SymmetrySprite sprResultBg;
    public UILabel      lblResult;

    /// <summary>
    /// Assigned only inside the load callback, so it stays null until the asynchronous load
    /// completes.
    /// </summary>
    private AllianceBanner mAlliBanner;
    public ReinforceUnitGroup unitGroupTemplate;
    private ReinforceUnitGroup mReinforceUnitGroup;
    private ReinforceUnitGroup unitGroup;

    private GameObject battleCoordModel;
    private BattleReportCoord targetCoord;
    private BattleReportCoord fromPlayerCoord;

    private MailVo mMailVo;

    public void SetCoordModel(GameObject model)
    {
        battleCoordModel = model;
    }

    public void SetData(MailVo mailVO)
    {
        mMailVo = mailVO;
        RefreshHeader(mMailVo.ReportContent.reinforceContent);
        RefreshPlayerInfo(mMailVo.ReportContent.reinforceContent.fromPlayer);
        RefreshTeamInfo(mMailVo.ReportContent.reinforceContent.marchTeam);
    }

    /// <summary>
    /// Clones the coordinate model and gives it the map-navigation click handler; the caller
    /// attaches it to an anchor. battleCoordModel must be non-null here.
    /// </summary>
    BattleReportCoord CreateCoord()
    {
        BattleReportCoord coord;
        GameObject obj = UnityEngine.GameObject.Instantiate(battleCoordModel) as GameObject;
        obj.SetActive(true);
        coord = obj.GetComponent<BattleReportCoord>();
        coord.onClickHandler = (c) =>
        {
            App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
            GUIMgr.GUIDialogCloseRequest info = new GUIMgr.GUIDialogCloseRequest();
            info.dialogId = GUIDialogId.Report;
            info.ignoreCloseCallback = true;
            App.GUIMgr.CloseDialog(info);
            App.GUIMgr.MainChrome.ResumeFromHide();
            App.ProxyMgr.MapProxy.MoveTo(c, null);
        };
        return coord;
    }

    void RefreshHeader(ReinforceReportContent reinforceReport)
    {
        lblHeaderSubject.text = mMailVo.subject;
		lblHeaderTime.text = TimeFormatter.TimeStampToUTC(mMailVo.createdAt);
        //初始化reinforce的coord
        if (battleCoordModel != null && 
            targetCoord == null && fromPlayerCoord == null)
        {
            targetCoord = CreateCoord();
            fromPlayerCoord = CreateCoord();
            Utils.DestroyAllChildren(fromPlayerCoordAnchor);
            Utils.DestroyAllChildren(targetCoordAnchor);
            Utils.AddChildAndReset(fromPlayerCoordAnchor, fromPlayerCoord.gameObject, true, true);
            Utils.AddChildAndReset(targetCoordAnchor, targetCoord.gameObject, true, true);
        }
        if (targetCoord != null)
        {
            targetCoord.SetData(
                new Coord((int)reinforceReport.toX, (int)reinforceReport.toY), colCoord);
        }
        if (fromPlayerCoord != null)
        {
            fromPlayerCoord.SetData(new Coord(
                (int)reinforceReport.fromX, (int)reinforceReport.fromY), colCoord);
        }
        lblFixAt.text = DI18n.T("report.battle_at") + ":";
        lblAt.text = reinforceReport.toPlayer.playerName + DI18n.T("common.player_castle");
        // Won() chooses both the background colour and the success or failure text.
        sprBg.color = mMailVo.Won() ? resultBgWinColor : resultBgLoseColor;
        lblResult.text = mMailVo.Won() ? DI18n.T("report.reinforce.success") :
                                         DI18n.T("report.reinforce.fail");
        lblResult.GetComponent<GUIAnchor>().SetDirty();
    }

    void RefreshPlayerInfo(RpPlayerInfo playerInfo)
    {
        sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(
                                   PlayerIconType.Head, playerInfo.playerIcon);
		// The camp value is cast to an index into CampIcon; a camp outside its range throws.
		sprCamp.spriteName = RankListProxy.CampIcon[(int)playerInfo.camp];
        lblPlayerName.text = playerInfo.playerName;
        lblPlayerName.GetComponent<GUIAnchor>().SetDirty();
        // The tag in brackets comes before the alliance name, so tag "ABC" and name "Knights" show
        // as "[ABC]Knights".
        lblAllianceName.text = '[' + playerInfo.allianceTag + ']' + playerInfo.allianceName;
        lblAllianceName.GetComponent<GUIAnchor>().SetDirty();
        lblPlayerlevel.text = playerInfo.playerLevel.ToString();
        lblPlayerlevel.GetComponent<GUIAnchor>().SetDirty();

        // The first call loads the banner prefab asynchronously and applies the flag in the
        // callback, using the playerInfo captured from that call; later calls update the existing
        // banner directly. A failed load is only logged and leaves no banner.
        if (mAlliBanner == null)
        {
            App.ResMgr.LoadAsync<GameObject>(this, "AllianceBanner", (GameObject obj) =>
            {
                GameObject newObj = UnityEngine.GameObject.Instantiate(obj) as GameObject;
                mAlliBanner = newObj.GetComponent<AllianceBanner>();
                Utils.AddChildAndReset(anchTarget.gameObject, mAlliBanner.gameObject, true, true);
                mAlliBanner.SetFlagStr(playerInfo.allianceFlag);
            }, (err) => 
            { 
                Debug.LogError("###Load AllianceBanner failed: " + err); 
            });
        }
        else
        {
            mAlliBanner.SetFlagStr(playerInfo.allianceFlag);
        }
    }

    void RefreshTeamInfo(MarchTeam marchTeam)
    {
        lblFixTeamPower.text = DI18n.T("common.team_power");
        lblFixTeamPower.GetComponent<GUIAnchor>().SetDirty();
        lblTeamPower.text = marchTeam.power.ToString();
        lblTeamPower.GetComponent<GUIAnchor>().SetDirty();

        // The unit group is instantiated once and refilled on every later call.
        if (mReinforceUnitGroup == null)
        {
            mReinforceUnitGroup 
                = UnityEngine.GameObject.Instantiate(unitGroupTemplate.gameObject).GetComponent<ReinforceUnitGroup>();
            Utils.AddChildAndReset(unitGroupTarget, mReinforceUnitGroup.gameObject, true, true);
            Utils.SetActive(mReinforceUnitGroup.gameObject, true);
        }
        
        mReinforceUnitGroup.SetData(marchTeam);
    }

    void OnDestroy()
    {
        // Unloads only when the banner was created, which happens only after a successful load.
        if (mAlliBanner != null)
        {
            App.ResMgr.Unload("AllianceBanner", typeof(GameObject));
        }
    }

    public void OnPlayerIconClicked()
    {
        string playerId = mMailVo.ReportContent.reinforceContent.fromPlayer.playerId;
        // Opens the own-player dialog when the reinforcing player is the local player, and the
        // other-player dialog otherwise, passing the id either way.
        GUIDialogId dialogId = (App.ProxyMgr.PlayerProxy.playerId == playerId) ? GUIDialogId.MePlayerInfo : GUIDialogId.OtherPlayerInfo;

        App.GUIMgr.OpenDialog(dialogId, playerId);
    }
}
