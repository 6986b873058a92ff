/*
 * Holds the channel-settings dialog's labels, channel toggles and confirm button, and fills the
 * labels with localized text when Init is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatSettingDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblBtnOk;

    public UILabel lblRealmC;
    public UILabel lblCampC;
    public UILabel lblAllianceC;
    public UILabel lblPrivateC;

    public List<UIToggle> channels = new List<UIToggle>();
    public UIButton btnOK;

    public ChatSettingDialog()
    {
    }

    public void Init()
    {
        InitStaticLabels();
    }

    private void InitStaticLabels()
    {
        // Each text is looked up by key through DI18n.T.
        lblTitle.text = DI18n.T("dialog.chat.channel.select");
        lblBtnOk.text = DI18n.T("button.confirm");
        lblRealmC.text = DI18n.T("dialog.chat.channel.ch_realm");
        lblCampC.text = DI18n.T("dialog.chat.channel.ch_camp");
        lblAllianceC.text = DI18n.T("dialog.chat.channel.ch_alliance");
        lblPrivateC.text = DI18n.T("dialog.chat.channel.ch_private");
    }
}
