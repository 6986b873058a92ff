using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Points the tutorial mask at the UI trigger named triggerName and waits until the player fires
/// it (clicks it, or presses it for an OnPress trigger); with isBlock only that trigger takes input.
/// clickAction then gets the trigger's object.
/// </summary>
public class FTEStepUIClick_Trigger : FTEStepBase
{
    string triggerName;
    bool isBlock;
    Action<GameObject> clickAction;

    public FTEStepUIClick_Trigger(string triggerName, bool isBlock = true, Action<GameObject> clickAction = null)
    {
        this.triggerName = triggerName;
        this.isBlock = isBlock;
        this.clickAction = clickAction;
    }

    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();

        // The trigger appears once its view has loaded and is shown.
        FTETrigger trigger = null;
        while (trigger == null || !trigger.gameObject.activeInHierarchy)
        {
            yield return null;
            trigger = fteMask.GetTrigger(triggerName);
        }

        fteMask.SetMask(false);
        int fired = trigger.FiredCount;
        fteMask.FocusTrigger(trigger, isBlock);

        while (trigger != null && trigger.FiredCount == fired)
        {
            yield return null;
        }

        fteMask.FocusTrigger(null, isBlock);
        if (clickAction != null)
        {
            clickAction(trigger != null ? trigger.gameObject : null);
        }
    }
}
