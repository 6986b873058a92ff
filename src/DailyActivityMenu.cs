/*
 * Shows the top-left daily activity icon in the main chrome. InitMenu builds linear alpha fades on
 * the panel for opening and closing. When either fade ends, the object is switched on or off and
 * the chrome lays out its top-left icons again, so the others close the gap. A tap opens the daily
 * activity dialog.
 */
using UnityEngine;

/// <summary>
/// Top-left icon that opens the daily activity dialog; it fades in and out, and shows only while
/// menuRoot is active.
/// </summary>
public class DailyActivityMenu : ChromeIconsMenu, ITopLeftIconMenu
{
    public GameObject menuRoot;
    public UILabel nameLb;
    public GameObject hintFlag;

    public bool isShown { get { return gameObject.activeSelf && menuRoot.activeSelf; } }
    public GameObject go { get { return gameObject; } }

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        UIPanel panel = GetComponent<UIPanel>();
        // Starts fully transparent so the first open fades in from nothing.
        panel.alpha = 0;
        openingAnim = new FloatPropertyUpdateAnimation(panel, 0f, 1f, "alpha", openDuration);
        openingAnim.easeType = GoEaseType.Linear;
        closingAnim = new FloatPropertyUpdateAnimation(panel, 1f, 0f, "alpha", closeDuration);
        closingAnim.easeType = GoEaseType.Linear;
        if (nameLb != null)
        {
            nameLb.text = DI18n.T("button.daily_activity");
        }
    }

    protected override void OpenAnimComplete()
    {
        base.OpenAnimComplete();
        gameObject.SetActive(true);
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    protected override void CloseAnimComplete()
    {
        base.CloseAnimComplete();
        gameObject.SetActive(false);
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    public void OnDailyActivityClick()
    {
        App.GUIMgr.OpenDialog(GUIDialogId.DailyActivity, null);
    }
}
