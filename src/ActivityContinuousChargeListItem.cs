/*
 * Renders one day's row in the consecutive-recharge activity list. SetData pulls everything from
 * the payment proxy's GetContinuousChargeInfo queries: the reward list fills up to six drop slots,
 * the claim state sets the button's label and whether it is enabled, and the day label shows the
 * progress of coins charged against that day's threshold. Slots are hidden first, so rows that get
 * reused never keep stale rewards. A click is handed back through ClaimBtnClickFunc with the row's
 * day, and the mediator decides what to do with it.
 */
using UnityEngine;
using System;
using proto_structs;

public class ActivityContinuousChargeListItem : MonoBehaviour 
{
    public DropItem DropItem1;
    public DropItem DropItem2;
    public DropItem DropItem3;
    public DropItem DropItem4;
    public DropItem DropItem5;
    public DropItem DropItem6;
    public UIButton ClaimBtn;
    public UILabel LblDay;
    
    /// <summary>
    /// Built inside SetData from the six inspector slots, so SetData must run before
    /// HideDropItemList.
    /// </summary>
    private DropItem[] mRewardItemUIList;
    /// <summary>
    /// The mediator assigns this again every time the row is bound; it receives the row's day
    /// number.
    /// </summary>
    private Action<int> mClaimClickFunc;
    private int mDay;

    public Action<int> ClaimBtnClickFunc{ get { return mClaimClickFunc; } set{ mClaimClickFunc = value;}}

    public void SetData(int day)
    {
        PaymentProxy pProxy = App.ProxyMgr.PaymentProxy;
        this.mDay = day;
        // The slot order fixes which reward goes where: reward i is shown in slot i.
        mRewardItemUIList = new DropItem[]{ DropItem1, DropItem2, DropItem3, DropItem4, DropItem5, DropItem6 };
        DropItemVO[] rewardList = (DropItemVO[])(pProxy.GetContinuousChargeInfo("GetRewardListByDay_DropVO", day));
        
        // Hides all six slots before any are filled, so a reused row that showed more rewards
        // earlier shows no leftovers.
        HideDropItemList();
        int maxDropShowItemCnt = this.mRewardItemUIList.Length;
        int dropItemActualShowCnt = rewardList.Length;
        // Caps the count at the six slots. With 8 rewards only the first 6 are shown; with 3,
        // slots 0 to 2 are filled and slots 3 to 5 stay hidden.
        dropItemActualShowCnt = dropItemActualShowCnt > maxDropShowItemCnt ? maxDropShowItemCnt : dropItemActualShowCnt;
        for(int i = 0; i < dropItemActualShowCnt; i++)
        {
            DropItem itemUI = this.mRewardItemUIList[i];
            DropItemVO itemVO = rewardList[i];
            itemUI.gameObject.SetActive(true);
            itemUI.SetData(itemVO);
        }

        string btnState = (string)(pProxy.GetContinuousChargeInfo("GetClaimStateByDay", day));

        // Only the CanClaim and NeedCharge states leave the button enabled, and these are the two
        // states the mediator acts on. Any state not listed here leaves the button's label and
        // enabled flag as they were.
        if(btnState == "Claimed")
        {
            this.ClaimBtn.isEnabled = false;
            this.ClaimBtn.title.text = DI18n.T("button.claimed");
        }
        else if(btnState == "CanClaim")
        {
            this.ClaimBtn.isEnabled = true;
            this.ClaimBtn.title.text = DI18n.T("button.claim");
        }
        else if(btnState == "NeedCharge")
        {
            this.ClaimBtn.isEnabled = true;
            this.ClaimBtn.title.text = DI18n.T("button.payment");
        }
        else if(btnState == "Wait")
        {
            var fill = new System.Collections.Generic.Dictionary<string, object>();
            fill.Add("day", this.mDay);
            this.ClaimBtn.title.text = DI18n.T("button.day_open", fill);
            this.ClaimBtn.isEnabled = false;
        }
        else if(btnState == "Closed")
        {
            this.ClaimBtn.title.text = DI18n.T("button.miss_activity");
            this.ClaimBtn.isEnabled = false;
        }

        int curActDay = (int)(pProxy.GetContinuousChargeInfo("ActivityToday", null));

        var filldata = new System.Collections.Generic.Dictionary<string, object>();
        filldata.Add("day", mDay);
        string descDay = DI18n.T("dialog.consecutive_recharge.ordinal_day", filldata);
        
        // Only the row for the activity's current day shows real progress. Any other day shows 0
        // against its threshold, whatever was charged on that day.
        if(curActDay == mDay)
        {
            int todayCharged = (int)pProxy.GetContinuousChargeInfo("ChargedCoinToday", null);
            int needToday = (int)pProxy.GetContinuousChargeInfo("NeedChargeCoinByDay", curActDay);

            filldata.Clear();
            filldata.Add("threshold", needToday);
            // The progress text picks one pair of color tags below the threshold and another once
            // it is reached. For example, 30 charged against a threshold of 100 gives "30/100"
            // with the below-threshold tags.
            if(todayCharged < needToday)
            {
                filldata.Add("fill_in", "[c4b596]" + todayCharged + "[f0c067]/" + needToday);
            }
            else
            {
                filldata.Add("fill_in", "[15d740]" + todayCharged + "/" + needToday);
            }
            // The progress detail is added after the ordinal-day text, separated by three spaces.
            descDay = descDay + "   " +  DI18n.T("dialog.consecutive_recharge.today_detail",filldata);
        }
        else
        {
            int need = (int)pProxy.GetContinuousChargeInfo("NeedChargeCoinByDay", mDay);

            filldata.Clear();
            filldata.Add("threshold", need);
            filldata.Add("fill_in", "[c4b596]" + 0 + "[f0c067]/" + need);
            descDay = descDay + "   " +  DI18n.T("dialog.consecutive_recharge.today_detail",filldata);
        }

        this.LblDay.text = descDay;
    }

    private void HideDropItemList()
    {
        int maxDropShowItemCnt = this.mRewardItemUIList.Length;
        for(int i = 0; i < maxDropShowItemCnt; i++)
        {
            DropItem item = this.mRewardItemUIList[i];
            item.gameObject.SetActive(false);
        }
    }

    public void OnClaimBtnClicked()
    {
        // The null check keeps a click on an unbound row from throwing.
        if(null != this.mClaimClickFunc)
            this.mClaimClickFunc(mDay);
    }
}
