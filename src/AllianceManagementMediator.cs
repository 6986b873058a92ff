/*
 * Drives the alliance management page: join settings, required level, disbanding and the list of
 * join applications. OnShow subscribes to heartbeat and application events, resets paging and
 * requests alliance info plus the first page of applications. Each reply merges its applications
 * into a dictionary keyed by player id, and the list is redrawn from it. Accepting or refusing an
 * application drops that entry locally once the server confirms. OnHide unsubscribes the two
 * events added in OnShow.
 */
using System.Collections.Generic;
using proto_structs;
public class AllianceManagementMediator : ShowHideMediator<AllianceManagementView> {
    /// <summary>
    /// Keyed by playerId, so an applicant seen on several pages appears once, holding the latest
    /// copy.
    /// </summary>
    private Dictionary<string, AllianceApplication> mDataDic = new Dictionary<string, AllianceApplication>();
    private List<AllianceApplication> mDataList = new List<AllianceApplication>();
    /// <summary>
    /// Last page number the server returned. Requests ask for the next page, and OnShow resets it
    /// to 0 so the first request is page 1.
    /// </summary>
    private uint mLastPage = 1;
    public AllianceManagementMediator() {

    }

    public override void OnRegister() {
        base.OnRegister();
        View.hdlJoinConditionChange = onJoinConditionChange;
        View.hdlChangeReqLevel = onReqLevelChange;
        View.hdlBtnDisbandClicked = onBtnDisbandClicked;

        //application view
        View.appliactionListView.hdlRequestData = onRequestApplicatonInfo;
        View.appliactionListView.hdlOnBtnAgreeClicked = onBtnAgreeClicked;
        View.appliactionListView.hdlOnBtnRefuseClicked = onBtnRefuseClicked;

        AddListener(EventId.AllianceInfoReceived, new EventKit.EventHandler(onAllianceInfoReceived));
        View.Init();
    }


    public override void OnHide() {
        base.OnHide();
        // These two listeners are added in OnShow, so removing them here keeps them active only
        // while the page is visible.
        RmListener(EventId.HeartBeat);
        RmListener(EventId.AllianceApplicationstReceived);
    }

    public override void OnShow() {
        base.OnShow();
        AddListener(EventId.HeartBeat, new EventKit.EventHandler(onHeartBeat));
        AddListener(EventId.AllianceApplicationstReceived, new EventKit.EventHandler(onApplicationDataReceived));

        // Clears the settings display until the info reply calls SetSettingData with real data.
        View.SetSettingData(null);
        App.ProxyMgr.AllianceProxy.GetAllianceInfo();

        mLastPage = 0;
        mDataDic.Clear();
        setViewData();
        onRequestApplicatonInfo();
    }

    void onReqLevelChange(uint reqLevel) {
        AllianceManagementStruct statruct = new AllianceManagementStruct();
        statruct.requiredLevel = reqLevel;
        App.ProxyMgr.AllianceProxy.AllianceManagement(
            AllianceManagementType.MANAGEMENT_CHANGE_REQUIRED_LEVEL,
            statruct,
            null
        );
    }

    void onJoinConditionChange(bool autoJoin) {
        AllianceManagementStruct statruct = new AllianceManagementStruct();
        statruct.openEnrollment = autoJoin;
        App.ProxyMgr.AllianceProxy.AllianceManagement(
            AllianceManagementType.MANAGEMENT_CHANGE_OPEN_ENROLLMENT,
            statruct,
            null
        );
    }

    void onRequestApplicatonInfo() {
        // With mLastPage 0 this asks for page 1; after a reply for page 2, it asks for page 3.
        App.ProxyMgr.AllianceProxy.GetAllianceApplicationList(mLastPage + 1);
    }

    void onBtnAgreeClicked(string playerId) {
        doManagement(ApplicationManagementType.APPLICATION_MANAGEMENT_TYPE_ACCEPETED, playerId);
    }

    void onBtnRefuseClicked(string playerId) {
        doManagement(ApplicationManagementType.APPLICATION_MANAGEMENT_TYPE_DISMISS, playerId);
    }

    void onBtnDisbandClicked() {
        App.ProxyMgr.AllianceProxy.AllianceManagement(
            AllianceManagementType.MANAGEMENT_DISMISS,
            new AllianceManagementStruct(),
            null
        );
    }

    void doManagement(ApplicationManagementType type, string playerId) {
        var param = new string[1];
        param[0] = playerId;
        // On success the entry is dropped locally and the list redrawn, without fetching again.
        SocketMgr.SuccessCallback successCallback = () => {
            mDataDic.Remove(playerId);
            setViewData();
        };
        App.ProxyMgr.AllianceProxy.AllianceApplicationManagement(
            type,
            param,
            successCallback
            );

    }

    void setViewData() {
        // Rebuilt from the dictionary each time, so the list order follows the dictionary's
        // enumeration.
        mDataList = new List<AllianceApplication>(mDataDic.Values);
        View.appliactionListView.SetData(mDataList);
    }

    void onHeartBeat(object param) {
        // The disband countdown is refreshed only when a dismissal time is set; 0 means none.
        if (App.ProxyMgr.AllianceProxy.allianceInfo.dismissAt == 0) {
            return;
        }
        View.RefreshDisbandTime(App.ProxyMgr.AllianceProxy.allianceInfo);
    }

    void onAllianceInfoReceived(object param) {
        View.SetSettingData(App.ProxyMgr.AllianceProxy.allianceInfo);
    }

    void onApplicationDataReceived(object param) {
        var data = param as RpAllianceApplicationList;
        // The page number is taken before the empty check, so an empty page still moves the next
        // request past it.
        mLastPage = data.page;

        if (data.applicationList.Count == 0) {
            return;
        }

        for (var i = 0; i < data.applicationList.Count; i++) {
            var application = data.applicationList[i];
            mDataDic[application.playerId] = application;
        }
        setViewData();
    }

}
