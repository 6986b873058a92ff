/*
 * Shows a localized title over the given error text, and passes a close-button click to
 * hdlBtnCloseClicked when a caller has set one.
 */
using System;

/// <summary>
/// Error notice with a close button.
/// </summary>
public class PromptErrorDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblError;

    public Action hdlBtnCloseClicked;

    public void SetData(string error)
    {
        lblTitle.text = DI18n.T("common.error");
        lblError.text = error;
    }

    public void OnBtnCloseClicked()
    {
        if (hdlBtnCloseClicked != null)
            hdlBtnCloseClicked();
    }
}
