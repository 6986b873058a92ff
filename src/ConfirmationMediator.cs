using System;

/// <summary>
/// Opens with a message (string), or with message, button text and an action
/// (Tupple&lt;string, string, Action&gt;); the button closes the dialog, then runs the action.
/// </summary>
public class ConfirmationMediator : Mediator<ConfirmationDialog>
{
    private Action mAction;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        var withAction = param as Tupple<string, string, Action>;
        if (withAction != null)
        {
            mAction = withAction.Item3;
            View.SetData(withAction.Item1, withAction.Item2);
        }
        else
        {
            mAction = null;
            View.SetData(param as string ?? string.Empty, DI18n.T("button.confirm"));
        }
        View.hdlBtnConfirmClicked = OnConfirm;
    }

    void OnConfirm()
    {
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        if (mAction != null)
            mAction();
    }
}
