/*
 * Top-left chrome icon for the first-recharge offer. Its visible part, UIRoot, is shown unless the
 * payment proxy reports the reward as CLAIMED, and a click opens the first-pay dialog. InitMenu
 * builds alpha fades for the panel and hooks the hint flag. The animation-complete callbacks turn
 * clicking on or off and ask the main chrome to lay out its top-left icons again.
 */
using UnityEngine;


public class FirstPayMenu : ChromeIconsMenu, ITopLeftIconMenu
{
    public GameObject UIRoot;

    public GameObject IconRoot;
    public UpgradeHintFlag updategradeHintFlag;

    private bool mCanClick = false;

    /// <summary>
    /// True only when this object and UIRoot are both active themselves; whether a parent is active
    /// is not checked.
    /// </summary>
    public bool isShown
    {
        get { return gameObject.activeSelf && UIRoot.activeSelf; }
    }

    public GameObject go
    {
        get { return gameObject; }
    }

    #region Implement ITopLeftIconMenu

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        if (updategradeHintFlag)
        {
            // 如果不是浮动红点, 那么在 初始化 和 UpdateUI()中刷新
            updategradeHintFlag.hdlActive = () =>
            {
                // Every check of the flag also refreshes UIRoot, then reports true only for the
                // NOT_CLAIMED state.
                UpdateUI();
                var state = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
                return state == proto_structs.FirstRechargeStatusType.NOT_CLAIMED;
            };
        }

        var gUIPanel = GetComponent<UIPanel>();
        // Both fades are linear on the UIPanel alpha: 0 to 1 when opening, 1 to 0 when closing.
        openingAnim = new FloatPropertyUpdateAnimation(gUIPanel, 0f, 1f, "alpha", openDuration)
        {
            easeType = GoEaseType.Linear
        };
        closingAnim = new FloatPropertyUpdateAnimation(gUIPanel, 1f, 0f, "alpha", closeDuration)
        {
            easeType = GoEaseType.Linear
        };

        UpdateUI();
    }

    protected override void OpenAnimComplete()
    {
        base.OpenAnimComplete();
        // Clicks are accepted from the end of the opening fade until the end of the closing fade;
        // mCanClick starts out false.
        mCanClick = true;
        gameObject.SetActive(true);
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    protected override void CloseAnimComplete()
    {
        base.CloseAnimComplete();
        mCanClick = false;
        gameObject.SetActive(false);
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    #endregion



    #region Logic

    private void UpdateUI()
    {
        var first_pay_state = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
        // Any state other than CLAIMED, not only NOT_CLAIMED, keeps UIRoot visible.
        if (first_pay_state != proto_structs.FirstRechargeStatusType.CLAIMED)
        {
            UIRoot.SetActive(true);
        }
        else
        {
            UIRoot.SetActive(false);
        }
    }

    #endregion

    #region Animation

    public void OnClick()
    {
        var first_pay_state = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
        // The state is read again at click time, so a reward claimed since the last refresh no
        // longer opens the dialog.
        if (mCanClick && first_pay_state != proto_structs.FirstRechargeStatusType.CLAIMED)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.FirstPayDialog);
        }
    }

    #endregion
}
