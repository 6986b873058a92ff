/*
 * Frames a popup that starts 2014 units below the origin when attached and slides up to the origin
 * on opening. Its close button closes the wrapped dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIDialogTemplatePopup : GUIDialogTemplate
{
    public UIButton btnClose;
    public GoEaseType easeType = GoEaseType.BackEaseOut;
    public float animDuration = 0.2f;

    #region main events
    public void OnBtnCloseClicked()
    {
        GUIDialog dialog = GetComponentInChildren<GUIDialog>();
        if (dialog != null)
        {
            dialog.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
    }
    #endregion

    public override IEnumerator OpeningAnimation()
    {
        GUIAnchor contentAnchor = Content.GetComponent<GUIAnchor>();
        // This local hides the inherited layout member. When both anchors exist, the frame takes
        // the content's size before the slide begins.
        GUIAnchor layout = GetComponent<GUIAnchor>();
        if (contentAnchor != null && layout != null)
        {
            layout.Size = contentAnchor.Size;
        }
        // The slide starts from the current position of the anchor on this object and ends at the
        // origin.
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
