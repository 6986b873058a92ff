/*
 * Shows the header of the consecutive-recharge activity: a countdown that refreshes twice a
 * second, the count of charged days against the count needed for the special reward, and the state
 * of the special-reward chest. Init builds the list wrapper that the mediator fills, starts the
 * countdown and draws the header once. Later refreshes go through UpdateUI. A click on the chest
 * is handed to SpecialClkFunc.
 */
using UnityEngine;
using System;
using proto_structs;

public class ActivityContinuousChargeView : GUIView 
{
    public UILabel LblCntDown;
    public UILabel LblDays;
    public ListView ListV;
    public GameObject ItemTemplate;
    public ActivityRewardBox SpecialRewardItem;
    public Color timeCountDownColor;
    public Color countDownDescColor;
    
    private Action mSpecialClkFunc;
    private ListViewWrapper mListViewWrapper;

    /// <summary>
    /// Stays null until Init runs, so the mediator initializes the view before it touches the list.
    /// </summary>
    public ListViewWrapper ChargeList{ get { return mListViewWrapper; } }
    public Action SpecialClkFunc{ get{ return mSpecialClkFunc;} set{ mSpecialClkFunc = value;}}

    public void Init()
    {
        GUIAnchor anch = this.ItemTemplate.GetComponent<GUIAnchor>();
        // The row height comes from the template's anchor, so every list row gets the template's
        // height.
        mListViewWrapper = new ListViewWrapper(this.ListV, this.ItemTemplate, (int)(anch.Height));

        // Runs immediately and then every 0.5 seconds for the life of the component, so Init must
        // run only once.
        InvokeRepeating("UpdateCountDownText", 0.0f, 0.5f);

        UpdateBasicUI();
    }

    private void UpdateCountDownText()
    {
        string countDownText = (string)(App.ProxyMgr.PaymentProxy.GetContinuousChargeInfo("CountDownText", null));
        // The value and the caption each get their own color prefix, and each is closed with the
        // "[-]" tag.
        countDownText = Utils.Color2NGUIPrefix(timeCountDownColor) + countDownText + "[-]";
        string desc = Utils.Color2NGUIPrefix(countDownDescColor) + DI18n.T("common.activity.count_down") + "[-]";
        this.LblCntDown.text = desc + " " + countDownText;
    }

    public void OnSpecialRewardClicked()
    {
        if(null != mSpecialClkFunc)
            mSpecialClkFunc();
    }

    public void UpdateUI()
    {
        UpdateBasicUI();
    }

    private void UpdateBasicUI()
    {
        PaymentProxy pProxy = App.ProxyMgr.PaymentProxy;

        string descCount = DI18n.T("dialog.consecutive_recharge.jackpot_count");
        string descDay = DI18n.T("common.day");
        
        int chargedDays = (int)pProxy.GetContinuousChargeInfo("ContinuousChargedDays", null);
        int specPrizeNeed = (int)pProxy.GetContinuousChargeInfo("ContinuousChargeTotalDayForSpecialReward", null);
        
        string strTotalDays = string.Empty;
        
        if(chargedDays < specPrizeNeed)
        {
            // The two branches differ only in the color tags around the count. For example, 3 of 5
            // days uses the not-reached tags and 5 of 5 uses the reached tags.
            strTotalDays = "[c4b596]" + descCount + " [fff8ca]" + chargedDays + "[f0c067]/" + specPrizeNeed + "[c4b596]" + descDay;
        }
        else
        {
            strTotalDays = "[c4b596]" + descCount + " [15d740]" + chargedDays + "/" + specPrizeNeed + "[c4b596]" + descDay;
        }
        LblDays.text = strTotalDays;
        
        string claimState = (string)pProxy.GetContinuousChargeInfo("SpecialRewardClaimState", null);
		
        // The special reward is always shown as the large chest.
        SpecialRewardItem.BoxType = ActivityRewardBox.ChestType.ChestType_Large;

        // Claimed shows an empty chest, CanClaim an open one and CantClaim a closed one. Any other
        // string leaves the chest's state as it was.
        if (claimState == "Claimed")
        {
            SpecialRewardItem.State = ActivityRewardBox.OpenState.OpenState_Empty;
        }
        else if (claimState == "CanClaim")
        {
            SpecialRewardItem.State = ActivityRewardBox.OpenState.OpenState_Open;
        }
        else if (claimState == "CantClaim")
        {
            SpecialRewardItem.State = ActivityRewardBox.OpenState.OpenState_Close;
        }
    }
}
