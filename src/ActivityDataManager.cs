/*
 * Builds the catalogue of activity tabs. Each tab has a type, an icon, a display name and the
 * subview that hosts it. Two lists share one set of entries: activityWholeList always holds every
 * activity, and activityList holds only those whose show flag is true right now. GetInstance
 * rebuilds both lists in place on every call, so code that keeps a reference to a list sees the
 * new contents. The class also combines the claimable flags of several proxies into one
 * notification hint.
 */
using System.Collections.Generic;
using UnityEngine;


public class ActivityData
{
	public ActivityData(ActivityDataManager.ActivityType inType)
	{
		type = inType;
	}
	
	/// <summary>
	/// Set only by the constructor, so a tab's type never changes.
	/// </summary>
	public ActivityDataManager.ActivityType type
	{
		get; private set;
	}
	
	public string icon
	{
		get; set;
	}
	
	public string name
	{
		get; set;
	}
	
	public GUIViewId subViewID
	{
		get; set;
	}
}

public class ActivityDataManager 
{
	public enum ActivityType
	{
		NONE = 0,
		SevenDay,
		LoginReward,
		PayMent,
		FirstPay,
		ContinuousCharge,
		LevelAward,
        PlainText,
        SumRecharge,
        GrowthFund,
	}

	/// <summary>
	/// Only the activities currently flagged to show, in menu order.
	/// </summary>
	public List<ActivityData> activityList = new List<ActivityData>();
	/// <summary>
	/// Every activity whatever its flag, used to map a subview id back to its activity.
	/// </summary>
	public List<ActivityData> activityWholeList = new List<ActivityData>();
	
	public ActivityDataManager()
	{
		
	}
	
	static ActivityDataManager _instance = null;
	/// <summary>
	/// Every call clears and refills both lists from the current proxy state, so there is no
	/// separate refresh call.
	/// </summary>
	public static ActivityDataManager GetInstance()
	{
		if(_instance == null)
		{
			_instance = new ActivityDataManager();
		}
		
		_instance.RecreateAllActivity();
		return _instance;
	}

	private void RecreateAllActivity()
	{
		activityList.Clear();
		activityWholeList.Clear();

		PaymentProxy paymentProxy = App.ProxyMgr.PaymentProxy;
		proto_structs.FirstRechargeStatusType FirstPayType = paymentProxy.GetFirstChargeState();
		// The first-pay tab stays visible until its reward has been claimed.
		bool firstFlag = FirstPayType != proto_structs.FirstRechargeStatusType.CLAIMED;

		AppendActivityData(ActivityType.FirstPay, "icon_activity_payment", DI18n.T("button.first_payment"), GUIViewId.ActivityFirstPayView, firstFlag);
		AppendActivityData(ActivityType.ContinuousCharge, "icon_activity_continuouscharge", DI18n.T("button.consecutive_recharge"), GUIViewId.ActivityContinuousChargeView, (bool)(paymentProxy.GetContinuousChargeInfo("IsValid", null)));
        AppendActivityData(ActivityType.SumRecharge, "icon_activity_sumrecharge", DI18n.T("dialog.addup_recharge.title"), GUIViewId.ActivitySumRechargeView, App.ProxyMgr.ActivitySumRechargeProxy.IsActivityShow());
        AppendActivityData(ActivityType.GrowthFund, "icon_activity_fund", DI18n.T("dialog.growth_fund.title"), GUIViewId.ActivityGrowthFundView, HaveGrowthFundQuest());
		// The payment, seven-day and login-reward tabs have no flag and are always visible, so
		// activityList never ends up empty.
		AppendActivityData(ActivityType.PayMent, "icon_activity_card", DI18n.T("monthly_card.title"), GUIViewId.ActivityPaymentView);
		AppendActivityData(ActivityType.LevelAward, "icon_activity_levelup", DI18n.T("dialog.player_level.title"), GUIViewId.ActivityLeveGiftView, HaveLevelAward());
        AppendActivityData(ActivityType.SevenDay, "icon_activity_7", DI18n.T("button.sevendaylogin"),GUIViewId.ActivitySevenDayView);
        AppendActivityData(ActivityType.LoginReward, "icon_activity_everyday", DI18n.T("button.loginreward"),GUIViewId.ActivityLoginRewardView);
        // When there is no custom info, the name is empty and the show flag is false, so the tab
        // is hidden.
        AppendActivityData(ActivityType.PlainText, "icon_activity_plaintext", App.ProxyMgr.ActivityLevelGiftProxy.HasCustomInfo() ? App.ProxyMgr.ActivityLevelGiftProxy.CustomInfo.title : string.Empty, GUIViewId.ActivityPlainTextView, App.ProxyMgr.ActivityLevelGiftProxy.HasCustomInfo());
	}

	private void AppendActivityData(ActivityType type, string icon, string name, GUIViewId subViewId, bool showFlag = true)
	{
		ActivityData data = new ActivityData(type);
		data.icon = icon;
		data.name = name;
		data.subViewID = subViewId;
		if (showFlag)
		{
			activityList.Add(data);
		}
        // Added whatever the flag is, so activityWholeList always holds all nine entries in the
        // same order.
        activityWholeList.Add(data);
	}

	private bool HaveLevelAward()
	{
		// A tab shows while any quest is still unclaimed, which is why the result is negated.
		bool res = App.ProxyMgr.ActivityLevelGiftProxy.CheckIsClaimedAllUpgradeQuest();
		return !res;
	}

	private bool HaveGrowthFundQuest()
	{
		bool res = App.ProxyMgr.ActivityLevelGiftProxy.CheckIsClaimedAllGrowthQuest();
		return !res;
	}

	public ActivityData GetActivityInfo(ActivityType findType)
	{
		// Searches only the visible activities, so a hidden type returns null.
		ActivityData targetData = activityList.Find(obj => obj.type == findType);
		return targetData;
	}

    public ActivityData GetActivityInfo(GUIViewId viewID)
    {
        // Searches the whole list, so the subview of a hidden activity still resolves to its data.
        ActivityData targetData = activityWholeList.Find(obj => obj.subViewID == viewID);
        return targetData;
    }

    public bool HasNotifyHint()
    {
        // Short-circuits: the first proxy that reports something claimable decides the result, and
        // the later ones are not queried.
        return (false == App.ProxyMgr.ActivityLoginProxy.IsTodayClaimed()) 
            || App.ProxyMgr.LoginRewardProxy.CanClaimedReward()
            || App.ProxyMgr.PaymentProxy.CanGetPayMentReward()
            || App.ProxyMgr.ActivitySumRechargeProxy.HasCanClaimReward()
            || App.ProxyMgr.ActivityLevelGiftProxy.CanClaimGrowthFundQuest()
            || App.ProxyMgr.ActivityLevelGiftProxy.CanClaimUpgradeQuest()
            || CanGetContinousRewardNow();
    }


    private bool CanGetContinousRewardNow()
    {
        PaymentProxy pProxy = App.ProxyMgr.PaymentProxy;
        bool isValid = (bool)(pProxy.GetContinuousChargeInfo("IsValid", null));
        // While the activity is invalid, CanClaimRewardNow is never queried.
        if(!isValid)
            return false;

        bool curDayExistReward = (bool)(pProxy.GetContinuousChargeInfo("CanClaimRewardNow", null));
        return curDayExistReward;
    }
}
