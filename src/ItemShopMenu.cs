/*
 * Builds the icon's slide animations from its own GUIAnchor, and on click hands ItemShopView to
 * the main chrome. Both slide animations exist only after InitMenu has run, because they are
 * created there.
 */
using UnityEngine;

/// <summary>
/// One of the ChromeIconsMenu. 
/// When clicked, it pops out item shop view
/// </summary>
public class ItemShopMenu : ChromeIconsMenu
{
    #region Implement Menu methods
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        var layout = GetComponent<GUIAnchor>();
        // Opening moves along y from the anchor's height to the negated anchor y at a constant x;
        // closing is the exact reverse and uses closeDuration.
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(layout.position.x, layout.height),
            new Vector2(layout.position.x, -layout.position.y),
            openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(layout.position.x, -layout.position.y),
            new Vector2(layout.position.x, layout.height),
            closeDuration);
    }

    #endregion
    
    #region Animation

    public void OnItemShopMenuClick()
    {
        // Argument order as OpenEventMenu receives it: the view id, then null, then false.
        object[] args = new object[3];
        args[0] = GUIViewId.ItemShopView;
        args[1] = null;
        args[2] = false;
        App.GUIMgr.MainChrome.OpenEventMenu(args);
    }

    #endregion
}
