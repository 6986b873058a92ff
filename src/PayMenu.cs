/*
 * Top chrome menu that slides in from 90 units above its layout position and shows the player's
 * ruby count as plain text.
 */
using UnityEngine;

public class PayMenu : ChromeIconsMenu
{
    public UILabel lblRuby;
    public UIButton btnMore;

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(0, 90), default(Vector2), openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), default(Vector2), new Vector2(0, 90), closeDuration);
    }

    public void SetData(int rubyCnt)
    {
        lblRuby.text = "" + rubyCnt;
    }
}
