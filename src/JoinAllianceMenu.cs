/*
 * Top-left chrome icon that fades in and out by animating its UIPanel alpha, and starts the player
 * proxy's join-alliance guide when clicked. It counts as shown only while both the menu object and
 * menuRoot are active, and its mediator toggles menuRoot.
 */
using UnityEngine;

public class JoinAllianceMenu : ChromeIconsMenu, ITopLeftIconMenu
{
    public UILabel nameLb;
    public GameObject menuRoot;

    #region implement of interface ITopLeftIconMenu
    public bool isShown { get { return gameObject.activeSelf && menuRoot.gameObject.activeSelf; } }
    public GameObject go { get { return gameObject; } }
    #endregion

    #region override function of UIView
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        UIPanel panel = GetComponent<UIPanel>();

        // Starts transparent so the first opening animation fades from 0 to 1.
        panel.alpha = 0;
        openingAnim = new FloatPropertyUpdateAnimation(panel, 0, 1, "alpha", openDuration);

        openingAnim.easeType = GoEaseType.Linear;

        closingAnim = new FloatPropertyUpdateAnimation(panel, 1, 0, "alpha", closeDuration);

        closingAnim.easeType = GoEaseType.Linear;

        nameLb.text = DI18n.T("button.join_alliance");


    }

    public void OnClickJoinAlliance()
    {
        App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
    }

    protected override void OpenAnimComplete()
    {
        base.OpenAnimComplete();

        gameObject.SetActive(true);

        // The active state has just changed, so the main chrome re-lays out its top-left icons.
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    protected override void CloseAnimComplete()
    {
        base.CloseAnimComplete();

        gameObject.SetActive(false);

        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }
    #endregion
}
