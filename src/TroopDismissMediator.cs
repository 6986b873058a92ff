/*
 * Connects the dismiss dialog's buttons and slider to its count methods, and starts the dialog
 * from its open parameter. The handlers are wired once on registration. Each open then
 * reinitialises the view for the troop given.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopDismissMediator : Mediator<TroopDismissDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();
        EventDelegate.Add(View.btnAdd.onClick, OnClickAdd);
        EventDelegate.Add(View.btnMinus.onClick, OnClickMinus);
        EventDelegate.Add(View.btnCancel.onClick, OnClickCancel);
        EventDelegate.Add(View.btnDismiss.onClick, OnClickDismiss);
        // Every slider change, including those written by the view itself, goes to
        // OnSliderCountChange.
        EventDelegate.Add(View.sldCount.onChange, OnSliderChange);
        View.btnAdd.GetComponent<UILongPressButton>().OnLongPress = OnLongClickAdd;
        View.btnMinus.GetComponent<UILongPressButton>().OnLongPress = OnLongClickMinus;
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // The parameter must be a list with the troop name first and its level as a numeric string
        // second. int.Parse throws on any other text.
        List<string> paramlist = param as List<string>;
        string troopName = paramlist[0];
        int troopLevel = int.Parse(paramlist[1]);

        View.Init(troopName, troopLevel);
    }

    public void OnClickAdd()
    {
        View.OnAddCount();
    }

    public void OnClickMinus()
    {
        View.OnMinusCount();
    }

    /// <summary>
    /// Called repeatedly during a long press. It adds one per call while isPressed is true and
    /// ignores the release.
    /// </summary>
    public void OnLongClickAdd(bool isPressed)
    {
        if (isPressed)
        {
            View.OnAddCount();
        }
    }

    public void OnLongClickMinus(bool isPressed)
    {
        if (isPressed)
        {
            View.OnMinusCount();
        }
    }

    public void OnClickCancel()
    {
        View.CloseSelf();
    }

    public void OnClickDismiss()
    {
        View.OnConfirmDismiss();
    }

    public void OnSliderChange()
    {
        View.OnSliderCountChange();
    }
}
