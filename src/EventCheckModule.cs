/*
 * Checks the payload of each event reported through App.EventMgr's PostHandler against a table
 * that maps every known EventId to its expected parameter type. Start fills the table and
 * subscribes CheckEventParam as its last step, so checking only begins once all entries are in.
 * Each post is then sorted into one of three cases: unregistered, payload-free (null entry) or
 * typed. Any mismatch between the registered type and the actual param is written to the Unity
 * error log. The check only reports: nothing is thrown, corrected or blocked.
 */
using System;
using System.Collections.Generic;
using EventKit;
using UnityEngine;
using proto_structs;

/// <summary>
/// Event数据类型检查
/// </summary>
public class EventCheckModule : Module
{
    /// <summary>
    /// Maps each event to the runtime type its payload must have, or to null for events that carry
    /// no payload. Dictionary.Add throws on a repeated key, so each EventId can appear only once in
    /// Start.
    /// </summary>
    private Dictionary<EventId, Type> _eventType = new Dictionary<EventId, Type>();
    private void Start()
    {
        // A null entry marks the event as payload-free. CheckEventParam then reports any non-null
        // param, for example OnRandomKeyReceive posted with a string.
        _eventType.Add(EventId.OnRandomKeyReceive, null);
        // Typed entries need a non-null payload. LoginSceneStatus posted with true passes; posted
        // with null it logs "Param should NOT be null"; posted with 1 it logs a type mismatch,
        // because a boxed Int32 is not a Boolean.
        _eventType.Add(EventId.LoginSceneStatus, typeof(bool));
        _eventType.Add(EventId.LoginSceneProgressBar, typeof(bool));
        _eventType.Add(EventId.GdsInitFinish, null);
        _eventType.Add(EventId.GuiMgrReInitFinish, null);
        _eventType.Add(EventId.DownLoadError, null);
        _eventType.Add(EventId.DownLoadFinish, null);
        _eventType.Add(EventId.OnSdkLoginSuccess, null);
        _eventType.Add(EventId.LoginViewBtnClick, typeof(string));
        _eventType.Add(EventId.GuiMgrInitFinish, null);
        _eventType.Add(EventId.FileMirrorInitFinish, null);
        _eventType.Add(EventId.FteBeginConnectServer, null);
        // Generic arguments are part of the runtime type, so only a Tupple built with exactly
        // CampStatus and uint, or a class derived from it, passes here.
        _eventType.Add(EventId.OnCampClick, typeof(Tupple<CampStatus, uint>));
        _eventType.Add(EventId.OnCampConfirmClickOk, typeof(CampStatus));
        _eventType.Add(EventId.OnCampConfirmClickReturn, null);
        _eventType.Add(EventId.OnRandomCampClick, null);
        _eventType.Add(EventId.IntroVideoPreloadLoadScene, null);
        _eventType.Add(EventId.IntroVideoClose, null);
        _eventType.Add(EventId.OnAnnounceOkClick, null);
        _eventType.Add(EventId.OnDefaultRealmClickMore, null);
        _eventType.Add(EventId.OnDefaultRealmClickPlay, null);
        _eventType.Add(EventId.OnRealmListClickCreate, typeof(Realm));
        _eventType.Add(EventId.OnRealmListClickLogin, typeof(Realm));
        _eventType.Add(EventId.StartUp, null);
        _eventType.Add(EventId.OnEnterNewDay, null);
        _eventType.Add(EventId.OnShowRestartDialog, null);
        _eventType.Add(EventId.LoginComplete, typeof(proto_structs.RpLoginData));
        _eventType.Add(EventId.LoginFailed, null);
        _eventType.Add(EventId.ReloginSuccess, null);
        _eventType.Add(EventId.ReloginFailed, null);
        _eventType.Add(EventId.InitGDSComplete, null);
        _eventType.Add(EventId.GetFileMirrorSuccess, null);
        _eventType.Add(EventId.CampListGot, typeof(RpCampStatusList));
        _eventType.Add(EventId.CampChosen, typeof(Tupple<CampType, uint>));
        _eventType.Add(EventId.LoginSceneSwitchAllTip, typeof(bool));
        _eventType.Add(EventId.MapDataReceived, typeof(Coord));
        _eventType.Add(EventId.MapCoordDataReceived, typeof(TileData));
        _eventType.Add(EventId.BuildingListReceived, null);
        _eventType.Add(EventId.OuterCityBuildingListReceived, null);
        _eventType.Add(EventId.ResBuildingUpdated, null);
        _eventType.Add(EventId.CityReceived, null);
        // A payload whose class derives from BattleEngineRunner also passes, through the
        // IsSubclassOf branch of the check.
        _eventType.Add(EventId.RealtimeBattleReadyToPlay, typeof(BattleEngineRunner));
        _eventType.Add(EventId.BattleSpectatorRealtime, typeof(Battle));
        // Closed generic types only match themselves: a List<Battle> passes, while a single Battle
        // or a Battle[] is reported.
        _eventType.Add(EventId.BattleSpectatorPlayback, typeof(List<Battle>));
        _eventType.Add(EventId.UserUpdate, null);
        _eventType.Add(EventId.PlayerUpdate, null);
        _eventType.Add(EventId.CameraMgrInteractiveHandled, null);
        _eventType.Add(EventId.CityViewUncoverCloud, null);
        _eventType.Add(EventId.MapViewUncoverCloud, null);
        _eventType.Add(EventId.PlayerDetailInfo, typeof(RpPlayerDetailInfo));
        _eventType.Add(EventId.PlayerNameCheck, typeof(RpCheckPlayerName));
        _eventType.Add(EventId.PlayerSimpleInfo, typeof(RpPlayerInfo));
        // Boxed numbers are compared by exact runtime type, with no conversion. An int payload
        // passes here, but a uint, long or float is logged as a mismatch.
        _eventType.Add(EventId.SpyCostGot, typeof(int));
        _eventType.Add(EventId.OneJobAdded, typeof(string));
        _eventType.Add(EventId.OneJobUpdated, typeof(string));
        _eventType.Add(EventId.OneBuildTrainTransportResearchJobRemoved, typeof(string));
        _eventType.Add(EventId.OneJobRemoving, typeof(JobVO));
        _eventType.Add(EventId.RefreshJobs, null);
        _eventType.Add(EventId.ShowBattleUI, null);
        _eventType.Add(EventId.CloseBattleUI, null);
        _eventType.Add(EventId.ClickBattleUI, null);
        _eventType.Add(EventId.ShowParadeUI, null);
        _eventType.Add(EventId.CloseParadeUI, null);
        _eventType.Add(EventId.TriggerParadeUI, null);
        // The payload must be exactly a float[]. A double[] or a List<float> is a different
        // runtime type and logs a mismatch.
        _eventType.Add(EventId.DefenceWallDamaged, typeof(float[]));
        _eventType.Add(EventId.DefenceWallCollapsed, typeof(bool));
        _eventType.Add(EventId.DefenceWallRecovered, null);
        _eventType.Add(EventId.BookmarkAdded, typeof(Bookmark));
        _eventType.Add(EventId.BookmarkRemoved, typeof(Bookmark));
        _eventType.Add(EventId.BookmarkUpdated, typeof(Tupple<Bookmark, Bookmark>));
        _eventType.Add(EventId.BookmarksReceived, typeof(List<Bookmark>));
        _eventType.Add(EventId.UnitListReceived, null);
        _eventType.Add(EventId.GeneralsReceived, null);
        _eventType.Add(EventId.GeneralUpgraded, null);
        _eventType.Add(EventId.GeneralSkillUpgraded, null);
        _eventType.Add(EventId.GeneralIllustrationUpdated, null);
        _eventType.Add(EventId.GeneralEnhanceUpdated, null);
        _eventType.Add(EventId.GeneralComposeAnimDone, typeof(string));
        _eventType.Add(EventId.GeneralUpgradeInfoUpdated, null);
        _eventType.Add(EventId.MarchTeamsReceived, null);
        // Here the payload must be a uint. Posting the literal 3 boxes it as Int32 and fails the
        // check, so callers need 3u or a cast.
        _eventType.Add(EventId.MarchTeamStatUpdated, typeof(uint));
        _eventType.Add(EventId.MailsReceived, null);
        _eventType.Add(EventId.MailDeleted, typeof(List<string>));
        _eventType.Add(EventId.MailContentReceived, typeof(MailContent));
        _eventType.Add(EventId.ReportContentReceived, typeof(ReportContent));
        _eventType.Add(EventId.MailReaded, null);
        _eventType.Add(EventId.ResearchDataReceived, null);
        _eventType.Add(EventId.QuestsReceived, null);
        _eventType.Add(EventId.QuestsDataUpdated, null);
        _eventType.Add(EventId.QuestGuideDone, null);
        _eventType.Add(EventId.QuestGuideInfoUpdate, typeof(int));
        _eventType.Add(EventId.BattleDataUpdated, null);
        _eventType.Add(EventId.SelfCityBattleStarted, null);
        _eventType.Add(EventId.SelfCityBattleEnded, null);
        _eventType.Add(EventId.DialogOpened, typeof(GUIDialogId));
        _eventType.Add(EventId.DialogClosed, typeof(GUIDialogId));
        _eventType.Add(EventId.SceneSwitchDone, typeof(SceneSwitcher.SceneSwitcherType));
        _eventType.Add(EventId.SceneSwitchAnimationDone, null);
        _eventType.Add(EventId.MainChromeLoaded, null);
        _eventType.Add(EventId.GameLoadingProgressTip, typeof(string));
        _eventType.Add(EventId.GameLoadingProgress, typeof(int));
        _eventType.Add(EventId.CityBuildingLoaded, null);
        _eventType.Add(EventId.SceneClick, typeof(SceneClickType));
        _eventType.Add(EventId.HideToaster, typeof(Toaster.ToasterType));
        _eventType.Add(EventId.SceneLoaded, typeof(SceneId));
        // Because the second argument is declared as object, the payload must be a Tupple<SceneId,
        // object>. A Tupple<SceneId, string> is a distinct type and is reported, even though
        // string derives from object.
        _eventType.Add(EventId.SceneSwitched, typeof(Tupple<SceneId, object>));
        _eventType.Add(EventId.SceneWillExit, typeof(SceneId));
        _eventType.Add(EventId.SceneDragBegin, null);
        _eventType.Add(EventId.SceneDragEnd, null);
        _eventType.Add(EventId.SceneSwitchToLOD1, null);
        _eventType.Add(EventId.SceneSwitchToLOD0, null);
        _eventType.Add(EventId.MapViewMoved, null);
        _eventType.Add(EventId.CityViewInteractiveFocusToSlot, typeof(uint));
        _eventType.Add(EventId.CityViewInteractiveClickTheSlot, typeof(int));
        // Unity structs box as themselves, so this needs a Tupple with exactly Vector3 and float;
        // a Tupple<Vector3, int> fails.
        _eventType.Add(EventId.CityViewInteractiveTweenCameraTo, typeof(Tupple<Vector3, float>));
        _eventType.Add(EventId.CityViewInteractiveGestureEnabled, typeof(bool));
        _eventType.Add(EventId.StartGlobalCloudMask, typeof(CloudMaskArg));
        _eventType.Add(EventId.MainChromeOnHide, null);
        _eventType.Add(EventId.MainChromeOnUnhide, null);
        _eventType.Add(EventId.SceneSwitcherDone, null);
        _eventType.Add(EventId.EventMenuSwitch, typeof(Tupple<EventMenuMediator.EventMenuChannel, object>));
        _eventType.Add(EventId.RaiseMarchTeamNavMenu, typeof(ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest));
        _eventType.Add(EventId.LowerMarchTeamNavMenu, null);
        _eventType.Add(EventId.MarchTeamSelected, typeof(Tupple<uint, bool>));
        _eventType.Add(EventId.PopupReportMenu, null);
        _eventType.Add(EventId.CityInfoViewBeforeRemove, null);
        _eventType.Add(EventId.EventMenuOpened, typeof(GUIViewId));
        _eventType.Add(EventId.AttackerMarchesReceived, null);
        _eventType.Add(EventId.BlockMarchesReceived, null);
        _eventType.Add(EventId.TileMarchesUpdated, null);
        _eventType.Add(EventId.MyMarchUpdated, null);
        _eventType.Add(EventId.EnableClickCloseAction, typeof(bool));
        _eventType.Add(EventId.CloseAllSubMenus, null);
        _eventType.Add(EventId.RaidRecordUpdated, null);
        _eventType.Add(EventId.CollectResources, typeof(CityProxy.ResType));
        _eventType.Add(EventId.SyncCollectAnimationPos, null);
        _eventType.Add(EventId.ConnectFailed, null);
        _eventType.Add(EventId.ConnectionLost, null);
        _eventType.Add(EventId.ConnectSuccess, null);
        _eventType.Add(EventId.RpErrorReceived, typeof(RpError));
        _eventType.Add(EventId.Timeout, null);
        _eventType.Add(EventId.NPCActionFinish, null);
        _eventType.Add(EventId.FTEFinish, null);
        _eventType.Add(EventId.FTEInited, typeof(bool));
        // A Vector3 posted here boxes as Vector3 and is reported. The implicit Vector3-to-Vector2
        // conversion does not apply once the value has been boxed to object.
        _eventType.Add(EventId.FTEClick, typeof(Vector2));
        _eventType.Add(EventId.NGUIEvent, typeof(GUIMgr.NGUIEvent));
        _eventType.Add(EventId.OpenNGUIEventListener, typeof(bool));
        _eventType.Add(EventId.HeartBeat, null);
        _eventType.Add(EventId.JobLocalEnd, typeof (JobVO));
        _eventType.Add(EventId.SocketRequest, typeof(common.RequestId));
        _eventType.Add(EventId.GeneralDropInSquad, null);
        _eventType.Add(EventId.GeneralDragInPveSquad, null);
        _eventType.Add(EventId.FTESquadCenterHighLightSquad, typeof(int));
        _eventType.Add(EventId.FTEPveSquadHighLightSquadList, typeof(Tupple<int, int>));
        _eventType.Add(EventId.TriggerFTEStartExec, null);
        _eventType.Add(EventId.FTENobilityStart, null);
        _eventType.Add(EventId.RankListReceived, null);
        _eventType.Add(EventId.ToasterShown, null);
        _eventType.Add(EventId.ToasterHided, null);
        _eventType.Add(EventId.MapTileLoaded, null);
        _eventType.Add(EventId.LoginRewardReceived, null);
        _eventType.Add(EventId.PlayerItemsUpdated, null);
        _eventType.Add(EventId.AllianceShopItemUpdated, typeof(proto_structs.RpAllianceWareBuyTimes));
        _eventType.Add(EventId.GeneralFragmentUpdated, null);
        _eventType.Add(EventId.ChatMsgReceived, typeof(Tupple<int, RpChatMessage>));
        _eventType.Add(EventId.ChatFullMenuOpened, null);
        _eventType.Add(EventId.ChatFilterUpdated, null);
        _eventType.Add(EventId.ChatFullMenuClose, null);
        _eventType.Add(EventId.LuckyDrawRecordUpdated, null);
        _eventType.Add(EventId.LuckyDrawResultArrived, typeof(List<Reward>));
        _eventType.Add(EventId.AllianceListReceived, typeof(RpAllianceList));
        _eventType.Add(EventId.AllianceInfoReceived, null);
        _eventType.Add(EventId.AllianceCreateSuccess, null);
        _eventType.Add(EventId.AllianceApplicationstReceived, typeof(RpAllianceApplicationList));
        _eventType.Add(EventId.AllianceApplyResult, typeof(RpApplyAlliance));
        _eventType.Add(EventId.AllianceDiaryList, null);
        _eventType.Add(EventId.AllianceMemberReceived, typeof(RpAllianceMemberList));
        _eventType.Add(EventId.AllianceValidateFailed, typeof(RpAllianceValidateFailed));
        _eventType.Add(EventId.AllianceRefreshMemberList, null);
        _eventType.Add(EventId.AllianceChangeFlagConfirm, null);
        _eventType.Add(EventId.AllianceChangeFlagCancel, null);
        _eventType.Add(EventId.AllianceRaidCount, null);
        _eventType.Add(EventId.AllianceRaidList, null);
        _eventType.Add(EventId.AllianceRaidHistroyList, null);
        _eventType.Add(EventId.AllianceTitleCount, null);
        _eventType.Add(EventId.AllianceHelpUpdated, null);
        _eventType.Add(EventId.AllianceHelperReceived, null);
        // String and string name the same System.String type, so these entries behave like the
        // typeof(string) ones.
        _eventType.Add(EventId.AllianceTransportTimeEnd, typeof(String));
        _eventType.Add(EventId.AllianceReinforceReceived, null);
        _eventType.Add(EventId.AllianceMemberShortCutChanged, null);

        _eventType.Add(EventId.DailyActivityQuestUpdate, null);
        _eventType.Add(EventId.TournamentListUpdated, null);
        _eventType.Add(EventId.EnergyBuyTimesUpdate, null);
        _eventType.Add(EventId.ActivitySwitch, typeof(ActivityDataManager.ActivityType));
        _eventType.Add(EventId.ActivityLoginReward, null);
        _eventType.Add(EventId.GetBlackMarketItems, typeof (RpBlackMarketList));
        _eventType.Add(EventId.BuyBlackMarketItems, typeof (Tupple<int, int>));
        _eventType.Add(EventId.PveSweepReceived, typeof(Battle));
        _eventType.Add(EventId.CityWarTileDetailInfo, typeof (RpTileDetailsInfo));
        _eventType.Add(EventId.PaymentStatusUpdate, null);
        _eventType.Add(EventId.PaymentLockState, null);

        _eventType.Add(EventId.UpdateOutCityBuildingHUD, null);

        _eventType.Add(EventId.FortressDetailReceived, typeof(String));
        _eventType.Add(EventId.FortressLogsReceived, typeof(String));
        _eventType.Add(EventId.FortressWarInfoRecv, typeof(RpFrontierFortressWarfareInfo));
        _eventType.Add(EventId.FortressSimpleInfoRecv, null);
        _eventType.Add(EventId.FortressScoreInfoRecv, typeof(RpFrontierFortressScoreInfo));
        _eventType.Add(EventId.FortressAwardInfoRecv, typeof(RpClaimFrontierFortressReward));
        _eventType.Add(EventId.RecvUpgradeLevelQuest, typeof(RpUpgradeLevelQuest));
        _eventType.Add(EventId.RecvGrowthQuest, typeof(RpGrowthFundQuest));
        _eventType.Add(EventId.ActivitySumRechargeUpdate, null);
        _eventType.Add(EventId.ActivityContinuousChargeUpdate, null);

        // Registering System.Object accepts any non-null payload, since every class and every
        // boxed value type derives from it. A null payload is still logged.
        _eventType.Add(EventId.ItemShopViewSwitchFilter, typeof(System.Object));
        _eventType.Add(EventId.CopyStremingAssetEnd, null);

        // The subscription comes last. If any Add above throws for a repeated EventId, this line
        // is never reached and no post is checked at all.
        App.EventMgr.PostHandler += CheckEventParam;
    }

    /// <summary>
    /// Only writes to the error log and returns nothing, so it cannot veto or alter the event it
    /// inspects.
    /// </summary>
    void CheckEventParam(EventId eventId, object param)
    {
        // Unregistered events are logged and skipped. A new EventId must therefore be added in
        // Start, or every post of it reports an error.
        if (_eventType.ContainsKey(eventId) == false)
        {
            Debug.LogError("!!! Event Type not Register !!!" + eventId);
            return;
        }

        // A null value here means a registered payload-free event, not a missing entry; the
        // ContainsKey test above is what tells the two apart.
        var eventType = _eventType[eventId];
        if (eventType != null)
        {
            if (param != null)
            {
                // Accepts the exact registered type or any class derived from it. IsSubclassOf
                // returns false for the type itself and ignores interfaces, which is why equality
                // is tested first. A payload that only implements a registered interface is
                // therefore reported.
                if (param.GetType() != eventType && !param.GetType().IsSubclassOf(eventType))
                {
                    Debug.LogError("!!! Event Type not match !!! evt id = "+eventId+", param type = "+param.GetType()+", type = "+eventType);
                }
            }
            else
            {
                Debug.LogError("!!! Param should NOT be null !!!    eventId:" + eventId.ToString());
            }
        }
        else
        {
            // Payload-free events must be posted with null. For example, HeartBeat posted with any
            // object, even an empty string, is reported.
            if (param != null)
            {
                Debug.LogError("!!! Param should Be null !!!    eventId:" + eventId.ToString());
            }
        }
    }
}
