/// <summary>
/// Chrome icon that opens the illustration view through the main chrome's OpenEventMenu; InitMenu
/// prepares the same vertical slide used by the other icon menus.
/// </summary>
public class IllustrationMenu : ChromeIconsMenu
{


    #region Implement Menu methods
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        var layout = GetComponent<GUIAnchor>();
        // Opening moves from y = anchor height to y = minus the anchor's y and keeps x; closing
        // runs the same path backwards.
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new UnityEngine.Vector2(layout.position.x, layout.height),
            new UnityEngine.Vector2(layout.position.x, -layout.position.y),
            openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new UnityEngine.Vector2(layout.position.x, -layout.position.y),
            new UnityEngine.Vector2(layout.position.x, layout.height),
            closeDuration);
    }

    #endregion

    public void OnIllustrationMenuClick()
    {
        // Same three-slot layout as the other icon menus: the view id, then null and false.
        object[] args = new object[3];
        args[0] = GUIViewId.IllustrationView;
        args[1] = null;
        args[2] = false;
        App.GUIMgr.MainChrome.OpenEventMenu(args);
    }
}
