/*
 * Searches alliances by tag as a sub-view. The search button stores the tag and requests page 1,
 * while scrolling requests the following pages with the same tag. While shown it listens for list
 * and apply results and uses only searched-list pages. Join and apply presses both check alliance
 * sanction first and then send an application.
 */
using UnityEngine;

public class AllianceSearchMediator : ShowHideMediator<AllianceSearchView>
{
    private uint mLastPage = 0;
    /// <summary>
    /// Empty until a search is made, so the first show requests with an empty tag.
    /// </summary>
    private string mSearchTag = string.Empty;

    public AllianceSearchMediator()
    {

    }

    public override void OnRegister()
    {
        base.OnRegister();
        View.allianceListView.Init();
        View.allianceListView.hdlRequestData = RequestData;
        View.allianceListView.hdlBtnJoinDirectlyClicked = onBtnJoinDirectlyClicked;
        View.allianceListView.hdlBtnApplyClicked = onBtnApplyClicked;
        View.hdlSearchBtnClicked = OnBtnSearchClicked;
        View.lblSearchTag.color = new Color(1, 0.972549f, 0.7921569f, 1);
        View.input.activeTextColor = new Color(1, 0.972549f, 0.7921569f, 1);
        View.input.caretColor = new Color(1, 0.972549f, 0.7921569f, 1);
    }

    public override void OnHide()
    {
        // The page is reset and the listeners removed on hide, so the next show starts again at
        // page 1.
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
        App.ProxyMgr.AllianceProxy.GetAllianceList(proto_structs.AllianceListType.ALLIANCE_LIST_SEARCHED, mLastPage + 1, mSearchTag);
    }

    private void OnBtnSearchClicked(string searchTag)
    {
        mSearchTag = searchTag;
        // Page 1 is requested directly, not through RequestData; clearing the list first drops the
        // results of the previous tag.
        mLastPage = 1;
        View.allianceListView.ClearData();
        App.ProxyMgr.AllianceProxy.GetAllianceList(proto_structs.AllianceListType.ALLIANCE_LIST_SEARCHED, mLastPage, mSearchTag);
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

    private void onBtnApplyClicked(string allianceId)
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
        if (data.type != proto_structs.AllianceListType.ALLIANCE_LIST_SEARCHED)
        {
            return;
        }

        // mLastPage follows the server's page number, so the next scroll asks for the page after
        // it.
        mLastPage = data.page;
        View.allianceListView.SetData(data.allianceList, proto_structs.AllianceListType.ALLIANCE_LIST_RECOMMENDED);
    }

    private void OnApplyResultReceived(object param)
    {
        var data = param as proto_structs.RpApplyAlliance;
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
