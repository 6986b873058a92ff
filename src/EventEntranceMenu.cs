/// <summary>
/// Chrome icon that opens the tournament event in the event menu; it fades in and out.
/// </summary>
public class EventEntranceMenu : ChromeIconsMenu
{
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        UIPanel panel = GetComponent<UIPanel>();
        openingAnim = new FloatPropertyUpdateAnimation(panel, 0f, 1f, "alpha", openDuration);
        openingAnim.easeType = GoEaseType.Linear;
        closingAnim = new FloatPropertyUpdateAnimation(panel, 1f, 0f, "alpha", closeDuration);
        closingAnim.easeType = GoEaseType.Linear;
    }

    public void OnEntranceClick()
    {
        App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.TournamentView);
    }
}
