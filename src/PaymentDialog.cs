/*
 * Shows the payment screen: the product grid, the player's current and next VIP level, experience
 * progress and how much gold is still needed. Init must run before anything else is shown: it
 * prepares the grid, sets the fixed translated text and wires the VIP benefit button. SetVipLevel
 * is called with values worked out elsewhere and redraws the VIP panel. Button clicks are only
 * passed on through hdlBtnVipBenefitClicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PaymentDialog : GUIDialog
{
    public UILabel lblTitle;
    public PaymentGridView gridView;
    public UILabel lblCurVipLevel;
    public UISprite sprCurVipLevel;
    public UIProgressBar proVipExp;
    public UILabel lblVipExp;
    /// <summary>
    /// The two colours for the experience text: one for the current amount, the other for the
    /// "/next" part.
    /// </summary>
    public Color currentExpColor;
    public Color nextLvlExpColor;
    public GameObject objMax;
    public GameObject objBuyMore;
    public UILabel lblLevelMax;
    public UILabel lblBuyMore;
    public UILabel lblBuyMoreGoldValue;
    public UILabel lblIncreaseVip;

    public UILabel lblNextVipLevel;
    public UISprite sprNextVipLevel;
    
    public UILabel lblBenefit;
    public UIButton btnBenefit;

    /// <summary>
    /// Set by the owner. OnBtnVipBenefit calls it only when it is not null.
    /// </summary>
    public System.Action hdlBtnVipBenefitClicked;

    
    /// <summary>
    /// The grid is prepared before the strings and the listener. The listener assignment uses =, so
    /// it replaces any click handler already on the button.
    /// </summary>
    public void Init()
    {
        

        gridView.Init();
        InitString();
        AddList();
    }

    private void AddList()
    {
        UIEventListener.Get(btnBenefit.gameObject).onClick = OnBtnVipBenefit;
    }

    private void InitString()
    {
        lblTitle.text = DI18n.T("dialog.payment.title");
        lblLevelMax.text = DI18n.T("common.max_level");
        lblBenefit.text = DI18n.T("button.VIP");
    }

    public void SetVipLevel(int currentLevel, ulong currentLevelExp,int nextLevel, ulong nextLevelExp)
    {

        // Reaching the configured maximum level hides the "buy more" group and shows the max group
        // instead.
        bool isMaxLevel = currentLevel == App.ProxyMgr.VIPProxy.MaxVIPLevel;
        lblCurVipLevel.text = currentLevel.ToString();
        // Level 0 uses a fixed sprite name. Higher levels read their icon from the vip table.
        sprCurVipLevel.spriteName =currentLevel > 0 ? GDSKit.vip.GetInstance(currentLevel).vip_icon : "vip_icon_0";

        objBuyMore.SetActive(!isMaxLevel);
        objMax.SetActive(isMaxLevel);


        // The gold still needed is the difference of the two values. For example, 1000 minus 250
        // gives "750" as gold_count.
        string goldStr = (nextLevelExp - currentLevelExp).ToString();
        Dictionary<string, System.Object> par3 = new Dictionary<string, System.Object>() 
        { 
            { "gold_count", goldStr }
        };

        lblBuyMore.text = DI18n.T("dialog.vip.buy_more", par3);

        // Below the maximum, the text shows the current experience in one colour, then "/" and the
        // next level's requirement in the other. At the maximum it shows the max-level text
        // instead.
        if (currentLevel < App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            lblVipExp.text =
                Utils.ToHtmlColor(currentExpColor) + currentLevelExp + Utils.ToHtmlColor(nextLvlExpColor) + '/' + nextLevelExp;
        }
        else
        {
            lblVipExp.text =
                Utils.ToHtmlColor(currentExpColor) + DI18n.T("common.max_level");
        }

        // The progress fraction, for example 250 / 1000 = 0.25.
        proVipExp.value = (float)currentLevelExp / nextLevelExp;


        lblNextVipLevel.text = nextLevel.ToString();
        // Unlike the current level, the next level's icon always comes from the vip table.
        sprNextVipLevel.spriteName = GDSKit.vip.GetInstance(nextLevel).vip_icon;
    }

    private void OnBtnVipBenefit(GameObject go)
    {



        if (hdlBtnVipBenefitClicked != null)
        {
            hdlBtnVipBenefitClicked();
        }
    }
}
