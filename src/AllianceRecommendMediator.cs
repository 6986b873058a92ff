/*
 * Shows recommended alliances as a sub-view. Each show clears the list, requests the next page of
 * the recommended list and listens for list and apply results until the view is hidden. Join
 * presses are refused with a sanction dialog while the player is under alliance sanction;
 * otherwise an application is sent.
 */
using UnityEngine;

public class AllianceRecommendMediator : ShowHideMediator<AllianceRecommendView>
{
    private uint mLastPage = 0;

    public AllianceRecommendMediator()
    {
        
    }

    public override void OnRegister()
    {
        base.OnRegister();
        View.allianceListView.Init();
        View.allianceListView.hdlRequestData = RequestData;
        View.allianceListView.hdlBtnJoinDirectlyClicked = onBtnJoinDirectlyClicked;
    }

    /// <summary>
    /// Resetting to 0 makes the next show request page 1; the listeners are dropped so the hidden
    /// view ignores these events.
    /// </summary>
    public override void OnHide()
    {
        mLastPage = 0;
        base.OnHide();

        RmListener(EventId.AllianceListReceived);
        RmListener(EventId.AllianceApplyResult);
    }

    public override void OnShow()
    {
        View.allianceListView.ClearData();
        View.allianceListView.SetNullData();
        RequestData();

        base.OnShow();

        AddListener(EventId.AllianceListReceived, OnGetAllianceDate);
        AddListener(EventId.AllianceApplyResult, OnApplyResultReceived);
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void RequestData()
    {
        App.ProxyMgr.AllianceProxy.GetAllianceList(proto_structs.AllianceListType.ALLIANCE_LIST_RECOMMENDED, mLastPage + 1, string.Empty);
    }

    private void onBtnJoinDirectlyClicked(string allianceId)
    {
        // 公会成员惩罚判断
        if (App.ProxyMgr.PlayerProxy.IsInAllianceSanction())
        {
            App.GUIMgr.OpenDialog(GUIDialogId.AllianceSanction);
            return;
        }

        App.ProxyMgr.AllianceProxy.ApplyAlliance(allianceId);
    }

    private void OnGetAllianceDate(object param)
    {
        var data = param as proto_structs.RpAllianceList;
        // The list event also carries other list types; only recommended pages are used here.
        if (data.type != proto_structs.AllianceListType.ALLIANCE_LIST_RECOMMENDED)
        {
            return;
        }

        mLastPage = data.page;
        View.allianceListView.SetData(data.allianceList, proto_structs.AllianceListType.ALLIANCE_LIST_RECOMMENDED);
    }

    private void OnApplyResultReceived(object param)
    {
        var data = param as proto_structs.RpApplyAlliance;
        // A direct join shows a toast; otherwise the list updates that alliance's applied time.
        if (data.isDirectlyJoin)
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.join_alliance_successfully"), -1);
        }
        else
        {
            View.allianceListView.RefreshApplyInfo(data.allianceId, data.appliedTime);
        }
    }
}
