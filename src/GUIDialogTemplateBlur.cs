/*
 * Frames a dialog over a blurred background. Before joining the UI tree it captures a screenshot
 * with blur on. Once attached, it anchors the background to the nearest anchored ancestor. Its
 * close button closes the dialog it wraps.
 */
using UnityEngine;

public class GUIDialogTemplateBlur : GUIDialogTemplate
{
    public UITexture blurBg;
    public UIButton btnClose;

    #region GUIView Lifecycle

    public override void BeforeAttachToUITree()
    {
        App.GUIMgr.BlurEnabled = true;
        // Blur is on only for the capture: the callback sets the captured texture and then turns
        // blur off again.
        App.GUIMgr.CaptureScreenShot((RenderTexture rt) =>
        {
            blurBg.mainTexture = rt;
            App.GUIMgr.BlurEnabled = false;
        });
    }

    public override void AfterAttachToUITree()
    {
        Transform parent = transform.parent;
        // Walks up from the direct parent, and the first ancestor with a GUIAnchor wins. If none
        // has one, the background anchor is left as it was.
        while (parent != null)
        {
            if (parent.GetComponent<GUIAnchor>() != null)
            {
                blurBg.GetComponent<GUIAnchor>().ParentAnchor = parent.GetComponent<GUIAnchor>();
                break;
            }
            parent = parent.parent;
        }
    }
    #endregion

    #region GUIDialogTemplate

    public override void HideCloseButton()
    {
        btnClose.gameObject.SetActive(false);
    }

    public override void UpdateStyle(int style)
    {
        // Only the matching style child is switched on; other styles are not switched off, and an
        // unknown number does nothing.
        Transform t = transform.FindChild("Bg/style" + style);
        if (t)
        {
            t.gameObject.SetActive(true);
        }
    }
    #endregion

    #region main events
    public void OnClose()
    {
        GUIDialog dialog = GetComponentInChildren<GUIDialog>();
        if (dialog != null)
        {
            dialog.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
    }
    #endregion
}
