/*
 * Mediator for the yes/no dialog, which runs a confirm callback and an optional cancel callback.
 * OnOpen accepts either a (text, confirm) tuple or a (text, confirm, cancel) tuple, and the state
 * field records which button was used so that removing the dialog can tell a dismissal from a
 * choice.
 */
using System;
using UnityEngine;

public class DoubleConfirmMediatorTemp : Mediator<DoubleConfirmDialogTemp>
{
    private const int STATE_UNDECIDED = 0;
    private const int STATE_CONFIRMED = 1;
    private const int STATE_CANCELLED = 2;

    /// <summary>
    /// Set before any callback runs, so a cancel made through the button is not run a second time
    /// by OnBeforeRemove when the dialog is removed.
    /// </summary>
    private int state = STATE_UNDECIDED;

    private Action confirmCallback;
    private Action cancelCallback;

    public override void OnOpen(object param)
    {
        // Any other param type leaves the description unset and both callbacks null, but the
        // button handlers are still wired below.
        if (param is Tupple<string, Action>)
        {
            var realParam = param as Tupple<string, Action>;
            confirmCallback = realParam.Item2;
            View.Init(realParam.Item1);
        }
        else if (param is Tupple<string, Action, Action>)
        {
            var realParam = param as Tupple<string, Action, Action>;
            confirmCallback = realParam.Item2;
            cancelCallback = realParam.Item3;
            View.Init(realParam.Item1);
        }

        View.hdlBtnCancelClicked = OnCancel;
        View.hdlBtnConfirmClicked = OnConfirm;
    }

    public void OnCancel()
    {
        state = STATE_CANCELLED;
        if (cancelCallback != null)
        {
            cancelCallback();
        }
        View.CloseSelf();
    }

    public void OnConfirm()
    {
        state = STATE_CONFIRMED;
        if (confirmCallback != null)
        {
            confirmCallback();
        }
        // Disabled so that a second tap cannot run the confirm callback again while the dialog
        // closes.
        View.btnConfirm.isEnabled = false;
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    public override void OnBeforeRemove()
    {
        // Removal without a button press, while the state is still undecided, counts as a cancel.
        if (state == STATE_UNDECIDED && cancelCallback != null)
        {
            cancelCallback();
        }
        base.OnBeforeRemove();
    }
}
