/*
 * Frames a dialog that is parked 2014 units below the origin when attached. On opening it snaps
 * back to the origin and fades in by animating its content panel's alpha from 0 to 1. Afterwards
 * it registers its close button as a guide trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIDialogTemplateFadeInAndOut : GUIDialogTemplate
{
    public GoEaseType easeType = GoEaseType.BackEaseOut;
    public float animDuration = 0.6f;

    public UIButton btnClose;

    #region GUIDialogTemplate
    public override IEnumerator OpeningAnimation()
    {
        //打开设置位置
        Utils.GetLayoutFromGUIView(this).Position = Vector2.zero;

        UIPanel pnl = Content.gameObject.GetOrAddComponent<UIPanel>();
        BaseAnimation openingAnim = new UIPanelAlphaAnimation(pnl, 0f, 1f, animDuration);
        yield return openingAnim.DoAnimation();
        // The view can be destroyed during the fade; Unity's overloaded null check ends the
        // coroutine before a trigger is added on a dead object.
        if (this == null)
        {
            yield break;
        }

        //添加新手引导监听事件
        FTEMask.AddTrigger("DialogTemplateCloseButton", transform.FindChild("btnClose").gameObject, 1, Vector3.zero, Vector3.zero);

    }

    public override IEnumerator ClosingAnimation()
    {
        yield break;
    }

    public void OnClose()
    {
        GUIDialog dialog = GetComponentInChildren<GUIDialog>();
        if (dialog != null)
        {
            dialog.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
    }

    /// <summary>
    /// Hides both the background and the close button, whereas HideCloseButton hides only the
    /// button.
    /// </summary>
    public void HideBg()
    {
        transform.FindChild("Bg").gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
    }

    public override void HideCloseButton()
    {
        btnClose.gameObject.SetActive(false);
    }

    #endregion

    public override void AfterAttachToUITree()
    {
        layout = Utils.GetLayoutFromGUIView(this);
        layout.Position = new Vector2(0, -2014f);
    }

    public override void UpdateStyle(int style)
    {
        Transform t = transform.FindChild("Bg/style" + style);
        if (t)
        {
            t.gameObject.SetActive(true);
        }

    }

}
