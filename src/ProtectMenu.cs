/*
 * Chrome timer that shows the remaining protection time and slides vertically between a start at
 * the anchor height and its anchored position.
 */
using UnityEngine;

public class ProtectMenu : ChromeIconsMenu
{
    public UILabel lblTime;
    public bool isHidden;

    public void SetTime(int time)
    {
        lblTime.text = TimeFormatter.FormatH2M2S2Trim(time);
    }

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        GUIAnchor anchor = GetComponent<GUIAnchor>();

        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(anchor.position.x, anchor.height), new Vector2(anchor.position.x, -anchor.position.y), openDuration);

        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(anchor.position.x, -anchor.position.y), new Vector2(anchor.position.x, anchor.height), closeDuration);
    }

    public override void HideTemporally()
    {
        // isHidden is raised before hiding and cleared only after resuming, so ProtectMenuMediator
        // keeps the menu inactive for the whole hidden span.
        isHidden = true;
        base.HideTemporally();
    }

    public override void ResumeFromHide()
    {
        base.ResumeFromHide();
        isHidden = false;
    }
}
