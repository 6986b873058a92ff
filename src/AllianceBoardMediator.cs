/// <summary>
/// Shows a paged board of alliances and lets the player join one directly or apply to it. mLastPage
/// holds the last page number received, and each request asks for the next page. The list view
/// calls RequestData itself when it needs more. Showing clears the view, requests a page and
/// subscribes to list and apply results; hiding unsubscribes and sets the page back to 0.
/// </summary>
public class AllianceBoardMediator : ShowHideMediator<AllianceBoardView>
{
    private uint mLastPage = 0;

    public override void OnRegister()
    {
        base.OnRegister();
        View.allianceListView.Init();
        View.allianceListView.hdlRequestData = RequestData;
        View.allianceListView.hdlBtnJoinDirectlyClicked = onBtnJoinDirectlyClicked;
        View.allianceListView.hdlBtnApplyClicked = onBtnApplyClicked;
    }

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
        // mLastPage is 0 at first and after OnHide, so this asks for page 1.
        RequestData();
        base.OnShow();
        AddListener(EventId.AllianceListReceived, OnGetAllianceDate);
        AddListener(EventId.AllianceApplyResult, OnApplyResultReceived);
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    void RequestData()
    {
        App.ProxyMgr.AllianceProxy.GetAllianceList(proto_structs.AllianceListType.ALLIANCE_LIST_BOARD, mLastPage + 1);
    }

    void onBtnJoinDirectlyClicked(string allianceId)
    {
        // Both buttons stop players under alliance sanction, but with different prompts: direct
        // join opens the sanction dialog, while apply shows a cooldown confirmation.
        if (App.ProxyMgr.PlayerProxy.IsInAllianceSanction())
        {
            App.GUIMgr.OpenDialog(GUIDialogId.AllianceSanction);
            return;
        }
        App.ProxyMgr.AllianceProxy.ApplyAlliance(allianceId, null, null);
    }

    void onBtnApplyClicked(string allianceId)
    {
        if (App.ProxyMgr.PlayerProxy.IsInAllianceSanction())
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.alliance.cooldown_tip"));
            return;
        }
        App.ProxyMgr.AllianceProxy.ApplyAlliance(allianceId, null, null);
    }

    void OnGetAllianceDate(object param)
    {
        var p = param as proto_structs.RpAllianceList;
        // Other list types use this same event, so their replies are ignored here.
        if (p.type != proto_structs.AllianceListType.ALLIANCE_LIST_BOARD) return;

        // Example: a reply for page 3 sets mLastPage to 3, so the next RequestData asks for page
        // 4.
        mLastPage = p.page;
        View.allianceListView.SetData(p.allianceList, proto_structs.AllianceListType.ALLIANCE_LIST_BOARD);
    }

    void OnApplyResultReceived(object param)
    {
        var rpApplyAlliance = param as proto_structs.RpApplyAlliance;
        // A direct join only shows a toast; an application updates that alliance's applied time in
        // the list.
        if (rpApplyAlliance.isDirectlyJoin)
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.join_alliance_successfully"));
        }
        else
        {
            View.allianceListView.RefreshApplyInfo(rpApplyAlliance.allianceId, rpApplyAlliance.appliedTime);
        }
    }
}
