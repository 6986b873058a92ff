/*
 * Dialog for choosing another alliance member, loading members page by page as the list is dragged
 * past its bottom. Pressing an item stores that player id and highlights it, and the move button
 * is enabled only while a selection exists. Confirming a second dialog passes the chosen id to the
 * callback given in OnOpen and closes the dialog. Refresh events restart from page one, and
 * leaving the alliance clears the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceMoveCityMediator : Mediator<AllianceMoveCityDialog> 
{
    private Dictionary<string, proto_structs.AllianceMember> mDataDic = new Dictionary<string, proto_structs.AllianceMember>();
    private uint mLastPage = 0;
    private List<proto_structs.AllianceMember> mDataList = new List<proto_structs.AllianceMember>();
    /// <summary>
    /// Empty means nothing is selected; UpdateBasicUI and the confirm action both check it.
    /// </summary>
    private string mSelectPlayerID = string.Empty;
    /// <summary>
    /// Set from OnOpen's param and may be null; confirm then only closes the dialog.
    /// </summary>
    private Action<string> mOnCloseCallback;

    public AllianceMoveCityMediator()
    {
    }

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.AllianceMemberReceived, OnMemberReceived);
        AddListener(EventId.AllianceRefreshMemberList, OnReceiveRefreshMemberList);
        AddListener(EventId.PlayerUpdate, OnPlayerInfoUpdate);

        View.Init();

        View.ListViewWrapper.DataAssignFunc = OnAssignItem;
        View.ListViewWrapper.DragEndFromBottom = OnRequestMembers;
        View.MoveCityBtnClk = OnMoveCityBtnClicked;
    }

    private void OnAssignItem(GameObject go, object dat)
    {
        var itemComp = go.GetComponent<AllianceMoveCityMemberItem>();
        var member_dat = (proto_structs.AllianceMember)dat;
        itemComp.GenralLevel.text = member_dat.playerLevel.ToString();
        itemComp.GeneralIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, member_dat.playerIcon);
        itemComp.GeneralName.text = member_dat.playerName;
        itemComp.Power.text = member_dat.power.ToString();
        itemComp.TitleName.text = AllianceProxy.getTitle(member_dat.title);
        itemComp.TitleIcon.spriteName = AllianceProxy.getTitleIcon(member_dat.title);
        // The highlight follows mSelectPlayerID, so after a press the grid is re-applied to redraw
        // the items.
        itemComp.HighlightSpr.gameObject.SetActive(member_dat.playerId == mSelectPlayerID);
        itemComp.OnPressHandler = 
            () =>
            {
                mSelectPlayerID = member_dat.playerId;
                View.ListViewWrapper.ApplyGrid(true);
                UpdateBasicUI();                
            };
    }

    public override void OnOpen(object param)
    {
        // param must be an Action<string> or null; any other type makes the cast throw.
        mOnCloseCallback = (Action<string>)param;
        OnRequestMembers();
        UpdateBasicUI();
    }

    private void UpdateBasicUI()
    {
        View.MoveCityBtn.isEnabled = mSelectPlayerID != string.Empty;
    }


    private void OnMoveCityBtnClicked()
    {
        Action onConfirm =
            () =>
            {
                // The callback runs only when both a callback and a selection exist; the dialog
                // closes either way.
                if (mOnCloseCallback != null && mSelectPlayerID != string.Empty)
                {
                    mOnCloseCallback(mSelectPlayerID);
                }
                View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
            };
        var strMsg = DI18n.T("popup.alliance_movecity.confirm");
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(strMsg, onConfirm));
    }

    private void OnRequestMembers()
    {
        App.ProxyMgr.AllianceProxy.GetAllianceMemberList(mLastPage + 1);
    }

    private void RefreshMembersToTop()
    {
        ClearData();
        OnRequestMembers();
    }
    private void ClearData()
    {
        View.ListViewWrapper.ClearAll();
        mLastPage = 0;
        mDataDic.Clear();
        mDataList.Clear();
    }

    private void OnMemberReceived(object param)
    {
        var receiveData = param as proto_structs.RpAllianceMemberList;
        mLastPage = receiveData.page;
        for (var i = 0; i < receiveData.memberList.Count; ++i)
        {
            var memberData = receiveData.memberList[i];
            // The player's own entry is left out, so the player cannot choose themselves.
            if (memberData.playerId == App.ProxyMgr.PlayerProxy.playerId)
            {
                continue;
            }
            mDataDic[memberData.playerId] = memberData;
        }

        mDataList = new List<proto_structs.AllianceMember>(mDataDic.Values);
        // DataArray takes an object[], so the member list is copied into one.
        var array = mDataList.ToArray();
        var objArray = new object[array.Length];
        array.CopyTo(objArray, 0);
        View.ListViewWrapper.DataArray = objArray;
        UpdateBasicUI();
    }

    private void OnReceiveRefreshMemberList(object obj)
    {
        RefreshMembersToTop();
    }

    private void OnPlayerInfoUpdate(object obj)
    {
        if (!App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            ClearData();
        }
    }
}
