using System;

/// <summary>
/// Message box with one button; the button closes the dialog and runs the given action.
/// </summary>
public class ConfirmationDialog : GUIDialog
{
    public UILabel lblMessage;
    public UILabel lblConfirm;

    public Action hdlBtnConfirmClicked;

    public void SetData(string message, string buttonText)
    {
        lblMessage.text = message;
        lblConfirm.text = buttonText;
    }

    public void OnBtnConfirmClicked()
    {
        if (hdlBtnConfirmClicked != null)
            hdlBtnConfirmClicked();
    }
}
