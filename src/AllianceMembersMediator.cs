/*
 * Shows the alliance member list as a sub-view and loads it page by page. The list view asks for
 * the next page, the proxy answers through the AllianceMemberReceived event, and members are
 * merged by player id before the list is refreshed. A refresh event, or choosing the members
 * panel, clears everything and starts again from page one.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceMembersMediator : ShowHideMediator<AllianceMembersView>
{
    /// <summary>
    /// Last page received; requests ask for mLastPage + 1, and ClearData resets this to 0 so the
    /// next request is page 1.
    /// </summary>
    private uint mLastPage = 1;
    /// <summary>
    /// Keyed by player id, so a member repeated across pages is stored once and the latest copy
    /// wins.
    /// </summary>
    private Dictionary<string, proto_structs.AllianceMember> mDataDic = new Dictionary<string, proto_structs.AllianceMember>();
    private List<proto_structs.AllianceMember> mDataList = new List<proto_structs.AllianceMember>();
    private bool mIsShowMembers;           // 是否展示成员栏
    private bool mIsFirstShow;             // 是否第一次打开

    public AllianceMembersMediator()
    {

    }

    public override void OnRegister()
    {
        base.OnRegister();

        View.memberListView.Init();
        View.memberListView.hdlRequestData = onRequestMembers;
        View.memberListView.hdlMemberClicked = onMemberClicked;
        View.hdlOnMembersShowChange = onShowMembers;
        AddListener(EventId.AllianceMemberReceived, onMembersReceived);
        AddListener(EventId.AllianceRefreshMemberList, onRecevieResreshMemberList);
        AddListener(EventId.PlayerUpdate, onPlayerInfoUpdate);

        mIsFirstShow = true;
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnShow()
    {
        base.OnShow();

        // On the first show, or whenever the members panel was the last one chosen, the members
        // view is opened again.
        if (mIsFirstShow || mIsShowMembers)
        {
            View.ShowMembersView();
            mIsFirstShow = false;
        }
    }

    private void onRequestMembers()
    {
        App.ProxyMgr.AllianceProxy.GetAllianceMemberList(mLastPage + 1);
    }

    private void onShowMembers(bool isShow)
    {
        mIsShowMembers = isShow;
        if (!mIsShowMembers)
        {
            return;
        }

        refreshMembersToTop();
    }

    private void onMemberClicked(string playerId)
    {
        // The player's own entry opens player info; anyone else opens the operate dialog.
        if (playerId == App.ProxyMgr.PlayerProxy.playerId)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, playerId);
        }
        else
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
        }
    }

    private void onRecevieResreshMemberList(object param)
    {
        refreshMembersToTop();
    }

    private void onPlayerInfoUpdate(object param)
    {
        if (!App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            // After leaving the alliance, the data is dropped and the next show is treated as the
            // first.
            ClearData();

            mIsFirstShow = true;
        }
    }

    private void refreshMembersToTop()
    {
        ClearData();
        onRequestMembers();
    }

    private void ClearData()
    {
        View.memberListView.ClearData();
        mLastPage = 0;
        mDataDic.Clear();
        mDataList.Clear();
    }
    
    private void onMembersReceived(object param)
    {
        var receiveData = param as proto_structs.RpAllianceMemberList;
        mLastPage = receiveData.page;
        for (var i = 0; i < receiveData.memberList.Count; ++i)
        {
            var memberData = receiveData.memberList[i];
            mDataDic[memberData.playerId] = memberData;
        }

        // Rebuilt from the dictionary values each time, so the list holds every page received so
        // far.
        mDataList = new List<proto_structs.AllianceMember>(mDataDic.Values);
        View.memberListView.SetData(mDataList);
    }
}
