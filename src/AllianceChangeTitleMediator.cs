/// <summary>
/// Pairs an alliance title with how many members hold it and the proxy's limit for that title,
/// making one row of the change-title dialog.
/// </summary>
public class AllianceTitleItemInfo
{
    public proto_structs.AllianceTitle allianceTitle;
    public uint curCount = 0;
    public int limitCount = 0;

    public AllianceTitleItemInfo(proto_structs.AllianceTitle title, uint count)
    {
        allianceTitle = title;
        curCount = count;
        limitCount = App.ProxyMgr.AllianceProxy.getTitleLimitCount(allianceTitle);
    }
}

/// <summary>
/// Opens with a target player's info and builds one row per entry in the proxy's title counts.
/// Confirming sends the chosen title as a member-management change.
/// </summary>
public class AllianceChangeTitleMediator : Mediator<AlliancechangeTitleDialog>
{
    proto_structs.RpPlayerInfo mPlayerInfo;

    public override void OnRegister()
    {
        base.OnRegister();
        View.hdlConfirmBtnClicked = onBtnComfirmClicked;
        AddListener(EventId.AllianceTitleCount, onAllianceTitleInfoReceived);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        mPlayerInfo = param as proto_structs.RpPlayerInfo;

        // Rows are built at once from the cached counts; the AllianceTitleCount event rebuilds
        // them later.
        onAllianceTitleInfoReceived(null);
    }

    void onAllianceTitleInfoReceived(object param)
    {
        var arr = new System.Collections.Generic.List<AllianceTitleItemInfo>();

        foreach (System.Collections.Generic.KeyValuePair<proto_structs.AllianceTitle, uint> c in App.ProxyMgr.AllianceProxy.titleCount)
        {
            var itemInfo = new AllianceTitleItemInfo(c.Key, c.Value);
            arr.Add(itemInfo);
        }

        // The view gets both the target player's current title and the local player's own title.
        View.SetData(arr, mPlayerInfo.allianceTitle, App.ProxyMgr.PlayerProxy.player.allianceTitle);
    }

    void onBtnComfirmClicked(proto_structs.AllianceTitle title)
    {
        // On success the dialog closes and a member-list refresh is posted.
        SocketMgr.SuccessCallback successCb = () =>
        {
            App.GUIMgr.CloseDialog(GUIDialogId.AllianceChangeTitle);
            App.EventMgr.Post(EventId.AllianceRefreshMemberList);
        };

        App.ProxyMgr.AllianceProxy.AllianceMemberManagement(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_CHANGE_TITLE,
            mPlayerInfo.playerId, title, successCb);
    }
}
