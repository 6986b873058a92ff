/*
 * A top-left chrome menu that slides vertically into and out of view and opens the rank list view
 * when clicked.
 */
using UnityEngine;

public class RankListMenu : ChromeIconsMenu
{
    public override void InitMenu (Chrome chrome)
    {
        base.InitMenu(chrome);
        
        GUIAnchor anchor = GetComponent<GUIAnchor>();

        // Opening slides from y = anchor height down to the negated anchor y, keeping x; closing
        // runs the same path in reverse.
        openingAnim =
        new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(anchor.position.x, anchor.height),
            new Vector2(anchor.position.x, -anchor.position.y),
            this.openDuration);

        closingAnim =
        new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(anchor.position.x, -anchor.position.y),
            new Vector2(anchor.position.x, anchor.height),
            this.closeDuration);
    }

    public void OnRankListMenuClick()
    {
        App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.RankListView, null, false });
    }
}
