using UnityEngine;
using proto_structs;

/// <summary>
/// Opens with the recipient's RpPlayerInfo, or null to type a name. Send checks that a recipient
/// and a body are there, sends the mail to the server, and closes the dialog once it is accepted.
/// </summary>
public class NewMailMediator : Mediator<NewMailDialog>
{
    private RpPlayerInfo mRecipient;

    public override void OnRegister()
    {
        base.OnRegister();

        UIEventListener.Get(View.btnSend.gameObject).onClick += OnSendClicked;
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        mRecipient = param as RpPlayerInfo;
        View.Init(mRecipient);
    }

    private void OnSendClicked(GameObject go)
    {
        string recipientName = View.RecipientName;
        string content = View.Content;

        if (mRecipient == null && string.IsNullOrEmpty(recipientName))
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.mail.no_recipient"));
            return;
        }
        if (string.IsNullOrEmpty(content))
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.mail.no_content"));
            return;
        }

        // The server finds the recipient by id, or by name when the id is empty.
        var rq = RequestVO.Create<RqSendPlayerMail>();
        rq.recipientId = mRecipient != null ? mRecipient.playerId : string.Empty;
        rq.recipientName = mRecipient != null ? mRecipient.playerName : recipientName;
        rq.subject = View.Subject;
        rq.content = content;

        // MailProxy.SendPlayerMail takes no recipient, subject or body, so the request is sent from
        // here.
        App.SocketMgr.SendProto(common.RequestId.H_SEND_PLAYER_MESSAGE, rq.rqData.seqNum, rq, true, () =>
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.mail.sent"));
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        });
    }
}
