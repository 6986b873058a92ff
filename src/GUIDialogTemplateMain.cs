/*
 * Places the dialog 2014 units below the origin when it is attached. On opening, it slides the
 * layout from there back to the origin over animDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;

public class GUIDialogTemplateMain : GUIDialogTemplate
{

    public GoEaseType easeType = GoEaseType.BackEaseOut;
    public float animDuration = 0.2f;

    public override IEnumerator OpeningAnimation()
    {
        BaseAnimation openingAnim = new GUIAnchorSlideAnimation(
            Utils.GetLayoutFromGUIView(this), layout.Position, new UnityEngine.Vector2(0, 0), animDuration);
        yield return openingAnim.DoAnimation();
    }

    public override void AfterAttachToUITree()
    {
        layout = Utils.GetLayoutFromGUIView(this);
        layout.Position = new UnityEngine.Vector2(0, -2014f);
    }
}
