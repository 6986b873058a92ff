/*
 * Top-left event icon that fades via UIPanel alpha and opens the activity dialog on click.
 * showFlag is true from the end of the opening animation to the end of the closing one, and
 * isShown reports it. While shown, either the reward effect or the plain icon is active, depending
 * on whether ActivityDataManager has a notify hint; while hidden, both are off.
 */
using UnityEngine;

public class LoginRewardMenu : ChromeIconsMenu, ITopLeftIconMenu
{
    public GameObject rewardEffectObj;
    public GameObject rewardNormalObj;

    public UILabel nameLb;
    public UpgradeHintFlag updategradeHintFlag;

    private bool showFlag = false;

    public Vector2 hidePosition;
    public Vector2 appearPosition;

    #region implement of interface ITopLeftIconMenu
    public bool isShown { get { return showFlag; } }
    public GameObject go { get { return gameObject; } }
    #endregion

    #region override function of UIView
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        UIPanel panel = GetComponent<UIPanel>();

        panel.alpha = 0;
        openingAnim = new FloatPropertyUpdateAnimation(panel, 0, 1, "alpha", openDuration);

        openingAnim.easeType = GoEaseType.Linear;

        closingAnim = new FloatPropertyUpdateAnimation(panel, 1, 0, "alpha", closeDuration);

        closingAnim.easeType = GoEaseType.Linear;

        if (updategradeHintFlag)
        {
            // Called by the hint flag: refreshes the icon only while shown, and returns the
            // current hint state whether shown or not.
            updategradeHintFlag.hdlActive = () =>
            {
                if (showFlag)
                {
                    bool ret = ActivityDataManager.GetInstance().HasNotifyHint();
                    
                    ShowEffect(ret);
                }
                else
                {
                    rewardEffectObj.SetActive(false);
                    rewardNormalObj.SetActive(false);
                }
                
                return ActivityDataManager.GetInstance().HasNotifyHint();
            };
        }

        if (nameLb != null)
        {
            nameLb.text = DI18n.T("button.event");
        }
    }

    protected override void OpenAnimComplete()
    {
        base.OpenAnimComplete();

        // Set before ShowEffect and the re-layout so isShown already reads true.
        showFlag = true;

        bool hasReward = ActivityDataManager.GetInstance().HasNotifyHint();

        ShowEffect(hasReward);

        gameObject.SetActive(true);

        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    protected override void CloseAnimComplete()
    {
        base.CloseAnimComplete();

        showFlag = false;

        rewardEffectObj.SetActive(false);
        rewardNormalObj.SetActive(false);

        gameObject.SetActive(false);

        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }
    #endregion

    public void OnLoginRewardClick()
    {
        App.GUIMgr.OpenDialog (GUIDialogId.ActivityDialog, null);
    }



    /// <summary>
    /// Exactly one of the two objects ends up active: true shows the effect, false the plain icon.
    /// </summary>
    public void ShowEffect(bool isShow)
    {
        rewardEffectObj.SetActive(isShow);
        rewardNormalObj.SetActive(!isShow);
    }
}
