/// <summary>
/// Chrome icon whose click asks the main chrome to open the game settings view; it slides
/// vertically in and out using its own anchor values.
/// </summary>
public class GameSettingMenu : ChromeIconsMenu
{

    #region Implement Menu methods
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        var layout = GetComponent<GUIAnchor>();
        // For example, with position (20, 40) and height 80 the icon moves from (20, 80) to (20,
        // -40) when opening, and back the same way when closing.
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

    #region Animation

    public void OnGameSettingClick()
    {
        // Packs the view id, then null and false, into the three-slot array that OpenEventMenu
        // receives.
        object[] args = new object[3];
        args[0] = GUIViewId.GameSettingView;
        args[1] = null;
        args[2] = false;
        App.GUIMgr.MainChrome.OpenEventMenu(args);
    }

    #endregion
}
