using UnityEngine;
using proto_structs;

/// <summary>
/// Opens with a player id. The card asks the server for that player's details; the player's own
/// card is drawn at once from PlayerProxy and leads on to rename, change icon and nobility, another
/// player's card leads to a new mail.
/// </summary>
public class PlayerInfoMediator : Mediator<PlayerInfoDialog>
{
    private string mPlayerId;
    private RpPlayerDetailInfo mDetail;

    private bool IsSelf
    {
        get { return mPlayerId == App.ProxyMgr.PlayerProxy.playerId; }
    }

    public override void OnRegister()
    {
        base.OnRegister();

        UIEventListener.Get(View.btnRename.gameObject).onClick += OnRenameClicked;
        UIEventListener.Get(View.btnChangeIcon.gameObject).onClick += OnChangeIconClicked;
        UIEventListener.Get(View.btnGlory.gameObject).onClick += OnGloryClicked;
        UIEventListener.Get(View.btnMail.gameObject).onClick += OnMailClicked;

        // Replies come as events for any requested player, so each one is checked against the id
        // this card was opened for.
        AddListener(EventId.PlayerDetailInfo, OnPlayerDetailInfoReceived);
        // A rename, new icon or nobility rank of the owner arrives as a player update.
        AddListener(EventId.PlayerUpdate, OnPlayerUpdate);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        mPlayerId = param as string;
        mDetail = null;

        View.Init(IsSelf);
        if (IsSelf)
        {
            View.SetSelfData(App.ProxyMgr.PlayerProxy.player);
            FTEMask.AddTrigger("NobilityClickNobilityButton", View.btnGlory.gameObject);
        }

        App.ProxyMgr.PlayerInfoProxy.GetPlayerDetailInfo(mPlayerId);
    }

    private void OnPlayerDetailInfoReceived(object param)
    {
        RpPlayerDetailInfo info = param as RpPlayerDetailInfo;
        if (info == null || info.playerId != mPlayerId)
            return;

        mDetail = info;
        View.SetData(info);
    }

    private void OnPlayerUpdate(object param)
    {
        if (!IsSelf)
            return;

        View.SetSelfData(App.ProxyMgr.PlayerProxy.player);
    }

    private void OnRenameClicked(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerRename, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    private void OnChangeIconClicked(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerChangeIcon, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    private void OnGloryClicked(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerGloryDialog, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    private void OnMailClicked(GameObject go)
    {
        // Mail needs the recipient, so it waits for the detail reply.
        if (mDetail == null)
            return;

        App.GUIMgr.OpenDialog(GUIDialogId.NewMail, ToRecipient(mDetail), null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    // The new mail dialog takes the sender-style player record.
    private static RpPlayerInfo ToRecipient(RpPlayerDetailInfo info)
    {
        RpPlayerInfo recipient = new RpPlayerInfo();
        recipient.playerId = info.playerId;
        recipient.playerName = info.playerName;
        recipient.playerIcon = info.playerIcon;
        recipient.playerLevel = info.playerLevel;
        recipient.allianceId = info.allianceId;
        recipient.allianceName = info.allianceName;
        recipient.allianceTag = info.allianceTag;
        recipient.allianceFlag = info.allianceFlag;
        recipient.camp = info.camp;
        recipient.featsLevel = info.featsLevel;
        return recipient;
    }
}
