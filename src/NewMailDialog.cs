using System;
using UnityEngine;
using proto_structs;

/// <summary>
/// Writing a mail to one player: recipient, subject and body. A recipient given on opening (reply,
/// or a player's card) is fixed; otherwise the player types the recipient's name.
/// </summary>
public class NewMailDialog : GUIDialog
{
    public UILabel      lblTitle;
    public UILabel      lblRecipient; // Caption of the recipient field
    public UILabel      lblSubject; // Caption of the subject field
    public UILabel      lblContent; // Caption of the body field
    public UILabel      lblSend;

    public UIInput      inputRecipient;
    public UIInput      inputSubject;
    public UIInput      inputContent;

    public UIButton     btnSend;

    public void Init(RpPlayerInfo recipient)
    {
        lblTitle.text = DI18n.T("dialog.new_mail.title");
        lblRecipient.text = DI18n.T("dialog.new_mail.recipient");
        lblSubject.text = DI18n.T("dialog.mail.subject");
        lblContent.text = DI18n.T("dialog.mail.content");
        lblSend.text = DI18n.T("button.send");

        inputSubject.value = string.Empty;
        inputContent.value = string.Empty;

        if (recipient != null)
        {
            inputRecipient.value = recipient.playerName;
        }
        else
        {
            inputRecipient.value = string.Empty;
        }
        // A known recipient cannot be edited.
        inputRecipient.enabled = recipient == null;
    }

    public string RecipientName
    {
        get { return Utils.FormatInputFinalString(inputRecipient.value); }
    }

    public string Subject
    {
        get { return Utils.FormatInputFinalString(inputSubject.value); }
    }

    // The body keeps its line breaks; only the ends are trimmed.
    public string Content
    {
        get { return inputContent.value == null ? string.Empty : inputContent.value.Trim(); }
    }
}
