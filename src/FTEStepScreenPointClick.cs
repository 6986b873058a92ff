using System.Collections;
using UnityEngine;

/// <summary>
/// Opens a hole in the tutorial mask at a screen point and waits for the player's tap.
/// </summary>
public class FTEStepScreenPointClick : FTEStepBase
{
    Vector2 screenPoint;

    public FTEStepScreenPointClick(Vector2 screenPoint)
    {
        this.screenPoint = screenPoint;
    }

    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        fteMask.SetMask(true);
        fteMask.SetHollowPos(screenPoint, fteMask.hollowRaidusPercent);
        fteMask.SetArrowScreenPosition(screenPoint);

        SetWaitEventId(EventId.FTEClick);
        yield return WaitEventId();

        fteMask.HideHollow();
        fteMask.HideArrow();
    }
}
