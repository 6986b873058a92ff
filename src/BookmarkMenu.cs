/*
 * Bookmark side panel that slides in and out. Open adds the subview named by args[0] under this
 * menu and then plays the inherited open animation, and Close removes all subviews after the
 * closing animation.
 */
using UnityEngine;
using System.Collections;

public class BookmarkMenu : ChromeIconsMenu
{
    GUIAnchor _layout = null;
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        _layout = Utils.GetLayoutFromGUIView(this);
        var endPos = new Vector2();
        // The start position is offset from the origin by the layout's height on y, and the slide
        // takes 0.6 seconds each way.
        var beginPos = new Vector2(0, _layout.Size.y);
        openingAnim = new GUIAnchorSlideAnimation(_layout, beginPos, endPos, 0.6f);
        closingAnim = new GUIAnchorSlideAnimation(_layout, endPos, beginPos, 0.6f);
    }

    public override IEnumerator Open(params object[] args)
    {
        // Repeated opens are ignored, so the subview is added only once per opening.
        if (_opened)
        {
            yield break;
        }
        // args[0] must be a GUIViewId; all arguments are also passed on to the subview.
        var viewId = (GUIViewId)args[0];
        yield return App.GUIMgr.AddSubviewCoroutine(this, this.gameObject, viewId, default(Vector3), null, args);
		
        yield return base.Open(args);
    }

    public override IEnumerator Close()
    {
        if (!_opened)
        {
            yield break;
        }
        yield return base.Close();
        App.GUIMgr.RmvAllSubviews(this, false);
    }

    public void OnBtnBookmarkClicked()
    {
        App.GUIMgr.MainChrome.OpenBookmarkView(GUIViewId.BookmarkView);
    }
}
