/*
 * Fades a tooltip panel in or out over 0.4 seconds, stopping any earlier fade first so a show and
 * a hide don't run against each other.
 */
using UnityEngine;
using GoEase;

public class Tooltip : MonoBehaviour
{
    public UILabel tips;
    public GUIAnchor tipsAnchor;
    public UIPanel pnl;

    public void ShowTooltip(string msg)
    {
        Go.killAllTweensWithTarget(pnl);
        tips.text = msg;
        // Marks the anchor dirty so its layout is updated for the new text.
        tipsAnchor.SetDirty();

        Go.to(pnl, 0.4f, new GoTweenConfig().floatProp("alpha", 1));
    }

    public void HideTooltip()
    {
        Go.killAllTweensWithTarget(pnl);
        Go.to(pnl, 0.4f, new GoTweenConfig().floatProp("alpha", 0));
    }
}
