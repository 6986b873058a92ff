/*
 * View for a two-button yes/no dialog: Init sets the question text and the localized button
 * labels. Each button forwards to its handler action and does nothing when no handler is assigned;
 * DoubleConfirmMediatorTemp assigns both handlers.
 */
using System;
using UnityEngine;

public class DoubleConfirmDialogTemp : GUIDialog
{
    public UILabel lblDesc;
    public UILabel lblCancel;
    public UILabel lblConfirm;
    public UIButton btnCancel;
    public UIButton btnConfirm;

    public Action hdlBtnCancelClicked;
    public Action hdlBtnConfirmClicked;

    public void Init(string desc)
    {
        lblDesc.text = desc;
        lblCancel.text = DI18n.T("button.cancel");
        lblConfirm.text = DI18n.T("button.confirm");
    }

    public void OnBtnCancelClicked()
    {
        if (hdlBtnCancelClicked != null)
        {
            hdlBtnCancelClicked();
        }
    }

    public void OnBtnConfirmClicked()
    {
        if (hdlBtnConfirmClicked != null)
        {
            hdlBtnConfirmClicked();
        }
    }
}
