/*
 * Draws one purchasable product in the payment grid. It has two layouts, one for payment_type 2
 * and one for every other type, and a "paying" state shown while the product is locked. SetData
 * reads the lock state, records and purchase records from PaymentProxy, switches the layout and
 * starts or stops an animated "paying" text driven by InvokeRepeating. The grid reuses these
 * objects for different products. Init runs once per instance, while SetData runs on every rebind,
 * so the two buy buttons always report the product bound most recently.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class PaymentGridItem : MonoBehaviour
{
    private const string payingSuffix = ".";
    public int payingSuffixMaxLength = 3;           //power/limitation for generate payingsuffix, should greater than 0
    public float payingRefreshTime = 1.0f;

    public UISprite sprIcon;
    public UILabel lblName;
    public UISprite sprBg;
    public UISprite sprHot;

    public GameObject payingGroup;
    public UILabel lblPaying;

    // Card
    public GameObject cardGroup;
    public Color cardBgColor;
    public Color remainTitleColor;
    public Color remainTimesColor;
    
    public UIButton btnBuyCard;
    public GameObject cardNormalGroup;
    public UILabel lblBuyCard;
    public UILabel lblRemainTimes;
    public UILabel lblGetImmediately;
    public UILabel lblGetEveryDay;
    

    // Other
    public GameObject otherGroup;
    public GameObject otherNormalGroup;
    public Color otherBgColor;
    
    public UIButton btnBuyOther;
    public UILabel lblBuyOther;
    
    // first pay
    public GameObject objExtraGold;
    public UILabel lblFirstPresent;
    public UILabel[] lblFirstPresentAmount;
    

    /// <summary>
    /// True while the repeating paying animation is scheduled. It makes enter and quit idempotent
    /// when SetData runs again on the same state.
    /// </summary>
    private bool mLocking;
    /// <summary>
    /// Number of dots shown, starting at -1 so that the first tick shows none.
    /// </summary>
    private int mPayingIndex;
    /// <summary>
    /// Id of the product bound most recently. It is sent to the buy handler, so a reused item
    /// reports its current product.
    /// </summary>
    private string mCommodityId = string.Empty;

    /// <summary>
    /// The translated "paying" text, cached in Init. The animation appends dots to it.
    /// </summary>
    private string payingStr = string.Empty;
    
    /// <summary>
    /// Set by PaymentGridView, which passes the product id on to the mediator.
    /// </summary>
    public System.Action<string> hdlBuyBtnClicked;

    /// <summary>
    /// Both buy buttons share one click handler, because the item only ever sends mCommodityId.
    /// </summary>
    public void Init()
    {
        UIEventListener.Get(btnBuyCard.gameObject).onClick = OnBuyBtnClicked;
        UIEventListener.Get(btnBuyOther.gameObject).onClick = OnBuyBtnClicked;

        // A repeat interval of zero is replaced by one second before InvokeRepeating can use it.
        if (payingRefreshTime == 0f)
        {
            payingRefreshTime = 1.0f;
        }

        // A negative dot count is replaced by 1. Zero is kept, and then no dots are ever shown.
        if (payingSuffixMaxLength < 0)
        {
            payingSuffixMaxLength = 1;
        }

        payingStr = DI18n.T("payment.paying");
    }

    /// <summary>
    /// Runs on every rebind, so every piece of state it sets is set on both sides of each branch.
    /// That keeps a reused item from showing leftovers of its previous product.
    /// </summary>
    public void SetData(ProductInfo productInfo)
    {
        GDSKit.payment info = productInfo.gds;
        mCommodityId = info.internal_id;

        // The lock state decides three things: whether the paying group shows, whether the
        // animation runs and whether the normal buy group is hidden.
        bool isLocked = App.ProxyMgr.PaymentProxy.HasLocked(mCommodityId);

        lblName.text = PaymentProxy.GetCommodityName(info.internal_id);


        GDSKit.payment_ui uiInfo = GDSKit.payment_ui.GetInstance(mCommodityId);
        sprIcon.spriteName = uiInfo.style_param_orig.icon;
        sprHot.gameObject.SetActive((uiInfo.style_param_orig.is_hot != 0));
        payingGroup.gameObject.SetActive(isLocked);
        if (isLocked)
        {
            EnterPayingState();
        }
        else
        {
            QuitPayingState();
        }

        if (info.payment_type == 2) //goldmine
        {
            cardGroup.SetActive(true);
            otherGroup.SetActive(false);

            // While a product is locked, the normal purchase controls are hidden and the paying
            // group takes their place.
            cardNormalGroup.SetActive(!isLocked);

            lblBuyCard.text = productInfo.PriceStr ;
            sprBg.color = cardBgColor;

            proto_structs.PaymentGoldMineRec goldmine = App.ProxyMgr.PaymentProxy.GetGoldmine(info.internal_id);
            // The remaining-days line appears only when a goldmine record exists for this product.
            lblRemainTimes.gameObject.SetActive(goldmine != null);
            if (goldmine != null)
            {
                var times = new Dictionary<string, object>()
                {
                    {"month_card_remaining_days", PaymentProxy.GetGoldmineRemainTimes(goldmine)}
                };
                lblRemainTimes.text = DI18n.T("monthly_card.remainingdays", times);
            }

            // Whether the button is enabled comes from PaymentProxy alone, so this item has no
            // purchase rules of its own.
            btnBuyCard.isEnabled = App.ProxyMgr.PaymentProxy.CanBuyGoldmine(info.internal_id); ;

            // first text
            var par = new Dictionary<string, object>()
            {
                {"month_card_gold", info.gold}
            };
            lblGetImmediately.text = DI18n.T("monthly_card.bonus_description", par);


            var par2 = new Dictionary<string, object>()
            {
                {"month_card_daily_gold", PaymentProxy.MonthCardGetEveryDay}

            };
            lblGetEveryDay.text = DI18n.T("monthly_card.bonus_desp_extra", par2);
            
        }
        else //recharge
        {
            cardGroup.SetActive(false);
            otherGroup.SetActive(true);

            // Same layout rule as the card branch: locked hides the normal buy group.
            otherNormalGroup.SetActive(!isLocked);

            lblBuyOther.text = productInfo.PriceStr;
            sprBg.color = otherBgColor;
            
            // first time double gold
            lblFirstPresent.text = DI18n.T("dialog.payment.first_buy");

            // Every label in lblFirstPresentAmount gets the same text, for example "+60" for 60
            // extra gold.
            string firstPresentAmount = "+" + info.firstbuy_extra_gold.ToString();
            for (int i=0;i<lblFirstPresentAmount.Length;i++ )
            {
                lblFirstPresentAmount[i].text = firstPresentAmount; 
            }

            proto_structs.PaymentRechargeRec recRecord = App.ProxyMgr.PaymentProxy.GetRecharge(info.internal_id);

             
            // The first-buy bonus shows only when no recharge record exists yet for this product.
            if (recRecord != null)
            {
                objExtraGold.SetActive(false);
            }
            else
            {
                objExtraGold.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns early if already animating, so repeated SetData calls on a locked product never
    /// schedule a second repeating call.
    /// </summary>
    private void EnterPayingState()
    {
        if (mLocking)
            return;
        mLocking = true;
        mPayingIndex = -1;

        // InvokeRepeating finds the method by its name string, so renaming UpdatePayingState would
        // stop the animation without any compile error. The first tick runs immediately.
        InvokeRepeating("UpdatePayingState", 0f, payingRefreshTime);
    }

    private void UpdatePayingState()
    {
        // Counts from 0 to payingSuffixMaxLength and then wraps. With a maximum of 3 the suffix
        // cycles "", ".", "..", "..." and starts again.
        mPayingIndex = (mPayingIndex + 1) % (payingSuffixMaxLength + 1);
        StringBuilder suffix =  new StringBuilder(mPayingIndex);
        for (int i = 0; i < mPayingIndex; ++i )
        {
            suffix.Append(".");
        }
        lblPaying.text = payingStr + suffix.ToString();

    }

    /// <summary>
    /// Returns early if not animating. CancelInvoke uses the same method name string as the
    /// InvokeRepeating call.
    /// </summary>
    private void QuitPayingState()
    {
        if (!mLocking)
            return;
        mLocking = false;

        CancelInvoke("UpdatePayingState");

    }

    /// <summary>
    /// Sends the id of the product currently bound, and only when a handler is set.
    /// </summary>
    private void OnBuyBtnClicked(GameObject obj)
    {
        if (hdlBuyBtnClicked != null)
        {
            hdlBuyBtnClicked(mCommodityId);
        }
    }
}
