/*
 * Tracks in-app payments. GDS payment rows are joined with the store's product list, and purchases
 * start through WELTEVELPlatformDelegate. One PaymentStateMachine per product keeps it locked from
 * the purchase request through the store callback and the server's recharge result, or until a
 * timeout. Server pushes replace the payment status and the continuous-recharge quest data as a
 * whole. The other methods derive gold mine remaining days, claimability, the daily first-recharge
 * popup and quest claim states from that data. The heartbeat event drives the timeouts and removes
 * idle machines.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using proto_structs;
using common;
using GDSKit;

/// <summary>
/// Pairs a GDS payment row with its matching store item; PriceStr is the store's price text, not a
/// GDS value.
/// </summary>
public class ProductInfo
{
    public WELTEVELPlatformDelegate.GoogleProductItem googleItem;
    public payment gds;

    public string PriceStr
    {
        get
        {
            return googleItem.price;
        }
    }
}

public class PaymentProxy : Proxy, EventKit.IEventListener
{
    public const int FirstPayNoticeRefreshHour = 4;
    private const string FirstPayNoticeTimeKey = "FirstRechargePopTime";

    public const int MonthCardDays = 30;
    /// <summary>
    /// Parsed from the goldmine_gold_per_day parameter on every read; Int32.Parse throws if the
    /// value is not an integer.
    /// </summary>
    public static int MonthCardGetEveryDay
    {
        get
        {
            return Int32.Parse(GDSKit.parameter.GetInstance("goldmine_gold_per_day").parameter_value);
        }
    }

    /// <summary>
    /// Replaced by each PAYMENT_STATUS response. If the response is not an RpPaymentStatus, the as
    /// cast stores null, which GetFirstChargeState reads as CLAIMED and GetAllPaymnetIds as no ids.
    /// </summary>
    RpPaymentStatus _paymentStatus = new RpPaymentStatus();
    public RpPaymentStatus PaymentStatus
    {
        get
        {
            return _paymentStatus;
        }
    }

    /// <summary>
    /// Registers response handlers and the heartbeat listener, then builds the product list;
    /// DoDestroy undoes the first two but leaves products as they are.
    /// </summary>
    public override void DoInit()
    {
        RegisterNetworkHandlers();

        App.EventMgr.Register(EventId.HeartBeat, this);
        SetupProductList();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
        App.EventMgr.Remove(EventId.HeartBeat, this);
    }

    public void OnEvent (EventId eventId, object param)
    {
        switch(eventId)
        {
            case EventId.HeartBeat:
                UpdateLockState();
                break;
        }
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(ResponseId.PAYMENT_STATUS, OnRpPaymentStatus);
        App.SocketMgr.AddListener(ResponseId.RECHARGE_COMPLETED, OnRpRechargeResult);
        App.SocketMgr.AddListener(ResponseId.CONTINUOUS_RECHARGE_QUEST, OnRpContinuousRechargeQuest);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(ResponseId.PAYMENT_STATUS, OnRpPaymentStatus);
        App.SocketMgr.RmListener(ResponseId.RECHARGE_COMPLETED, OnRpRechargeResult);
        App.SocketMgr.RmListener(ResponseId.CONTINUOUS_RECHARGE_QUEST, OnRpContinuousRechargeQuest);
    }

    /// <summary>
    /// Called once GDS data is loaded. It first loads the purchase timeouts into
    /// PaymentStateMachine, then checks each payment row of type 1 or 2 for a localized name and
    /// for names shared by two rows. Problems go into strBu as text; the predicate always returns
    /// false and is used only for this per-row check.
    /// </summary>
    public void OnGDSInitFinish()
    {
        PaymentStateMachine.InitParam();
        StringBuilder strBu = new StringBuilder();
        Dictionary<string, string> exitsNames = new Dictionary<string, string>();

        payment.Find(obj => {
            if (obj.payment_type != 1 && obj.payment_type != 2)
            {
                return false;
            }
            string name;
            if (!TryGetCommodityName(obj.internal_id, out name))
            {
                strBu.Append("name not exist: " + obj.internal_id + "\n");
            }
            else if (exitsNames.ContainsKey(name))
            {
                strBu.Append("repeat name: " + obj.internal_id + " and  " + exitsNames[name] + " -> " + name + "\n");
            }
            else
            {
                exitsNames.Add(name, obj.internal_id);
            }
            return false;
        });
        string str = strBu.ToString();
    }

    List<ProductInfo> products = new List<ProductInfo>();
    public List<ProductInfo> Products
    {
        get
        {
            return products;
        }
    }

    /// <summary>
    /// Rebuilds products by indexing the store list by productId and keeping GDS rows whose
    /// google_play_store_id is in that index. Rows without a store id or a store match are left
    /// out, so BuyCommodity, PurchaseFinish and PurchaseCancelOrFail cannot find them.
    /// </summary>
    public void SetupProductList()
    {
        {
            products.Clear();
            List<WELTEVELPlatformDelegate.GoogleProductItem> productItemList = WELTEVELPlatformDelegate.RetrieveGoogleProductList();
            
            Dictionary<string, WELTEVELPlatformDelegate.GoogleProductItem> map = new Dictionary<string, WELTEVELPlatformDelegate.GoogleProductItem>();
            foreach (var item in productItemList)
            {
                // Dictionary.Add throws if the store list holds the same productId twice.
                map.Add(item.productId, item);
            }

            payment.Find((gds) =>
            {
                if (!string.IsNullOrEmpty(gds.google_play_store_id))
                {
                    if(map.ContainsKey(gds.google_play_store_id))
                    {
                        ProductInfo p = new ProductInfo();
                        p.gds = gds;
                        p.googleItem = map[gds.google_play_store_id];
                        products.Add(p);
                    }
                }
                return false;
            });
        }
    }

    void OnRpPaymentStatus(object rp)
    {
        RpPaymentStatus m = rp as RpPaymentStatus;
        _paymentStatus = m;

        // Posted after storing, so listeners read the new status.
        App.EventMgr.Post(EventId.PaymentStatusUpdate, null);
    }

    
    /// <summary>
    /// Shows a toaster on success or a confirmation dialog on failure, both naming the item, then
    /// moves that product's machine from WaitServer to Idle. If the machine timed out and a
    /// heartbeat removed it, GetProductState returns null and only the message is shown.
    /// </summary>
    void OnRpRechargeResult(object rp)
    {
        RpRechargeCompleted m = rp as RpRechargeCompleted;
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("payment_name", GetCommodityName(m.itemId));
        if (m.rechargeOK) {
            string desc = DI18n.T("toaster.charge_successfully", form);
            App.GUIMgr.ShowTextToaster(desc);
        } else {
            string desc = DI18n.T("errors.charge_fail", form);
            App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, desc);
        }
        PaymentStateMachine state = GetProductState(m.itemId);
        if (state != null)
        {
            state.ServerResult();
        }
    }
    public void ClaimGoldmine(string id, SocketMgr.SuccessCallback sc = null)
    {
        RqClaimeGoldMine rq = RequestVO.Create<RqClaimeGoldMine>();
        rq.id = id;
        App.SocketMgr.SendProto(common.RequestId.H_PUT_CLAIME_GOLDMINE, rq.rqData.seqNum, rq, true, sc);
    }
    public void ClaimFirstRechargeGift(string id, SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fail = null)
    {
        RqData rq = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_PUT_CLAIME_FIRST_RECHARGE_GIFT, rq.seqNum, rq, true, sc, fail);
    }

	
    public void DebugBuyProduct(string id, int amount)
    {
        RqFakePayment rq = RequestVO.Create<RqFakePayment>();
        rq.id = id;
        App.SocketMgr.SendProto(common.RequestId.H_PUT_FAKE_PAYMENT, rq.rqData.seqNum, rq, true);
    }

    /// <summary>
    /// No gold mine record means it was never bought, so buying is allowed. Otherwise buying is
    /// allowed only while at most MonthCardDays days remain: 21 remaining allows it, 31 does not.
    /// </summary>
    public bool CanBuyGoldmine(string id)
    {
        PaymentGoldMineRec goldmineInfo = GetGoldmine(id);
        if (goldmineInfo == null)
        {
            //可以购买
            return true;
        }
        return GetGoldmineRemainTimes(goldmineInfo) <= PaymentProxy.MonthCardDays;
    }

    /// <summary>
    /// A record lasts lastDays whole days from buyAt and counts as expired once NewDayTime reaches
    /// buyAt + lastDays * 86400 seconds.
    /// </summary>
    static bool HasGoldmineExpired(PaymentGoldMineRec goldmineInfo)
    {
        ulong nowTime = App.ProxyMgr.ApplicationProxy.NewDayTime;
        ulong endTime = (ulong)goldmineInfo.buyAt + (ulong)goldmineInfo.lastDays * 24 * 3600;
        if (endTime <= nowTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the days still to claim. The time left is floored to whole days and counted from the
    /// start of yesterday, and one is taken off if the last claim came after yesterday's start.
    /// With D = 86400: buyAt 0.5D, lastDays 30 and NewDayTime 10D give end 30.5D. The 20.5D left
    /// floors to 20D, so end becomes 30D; yesterday is 9D, so (30D - 9D) / D = 21, and claimAt 9.5D
    /// turns that into 20.
    /// </summary>
    public static ulong GetGoldmineRemainTimes(PaymentGoldMineRec goldmineInfo)
    {
        if (HasGoldmineExpired(goldmineInfo))
        {
            return 0;
        }
        ulong nowTime = App.ProxyMgr.ApplicationProxy.NewDayTime;
        ulong endTime = (ulong)goldmineInfo.buyAt + (ulong)goldmineInfo.lastDays * 24 * 3600;
        Utils.Assert(endTime > nowTime, "Goldmine expired");
        endTime = (endTime - nowTime) / (24 * 3600) * (24 * 3600) + nowTime;
        ulong yesterday = App.ProxyMgr.ApplicationProxy.NewDayTime - 24 * 3600;
        ulong remainTimes = (endTime - yesterday) / (24 * 3600);
        remainTimes = (ulong)goldmineInfo.claimAt > yesterday ? remainTimes - 1 : remainTimes;
        return remainTimes;
    }

    /// <summary>
    /// Claimable once NewDayTime is more than a day past the last claim: claimAt 9.5D is not
    /// claimable at NewDayTime 10D but is at 11D. Expired records are never claimable.
    /// </summary>
    public static bool CanClaimGoldmine(PaymentGoldMineRec goldmineInfo)
    {
        if (HasGoldmineExpired(goldmineInfo))
        {
            return false;
        }
        return App.ProxyMgr.ApplicationProxy.NewDayTime > (ulong)goldmineInfo.claimAt + 24 * 3600;
    }

    /// <summary>
    /// Linear search of the current status by id; returns the first match or null.
    /// </summary>
    public PaymentGoldMineRec GetGoldmine(string id)
    {
        for (int i=0; i<_paymentStatus.goldMineList.Count; ++i)
        {
            if (_paymentStatus.goldMineList[i].id == id)
            {
                return _paymentStatus.goldMineList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True only when a status exists, holds records, and at least one record has not expired; a
    /// single live record is enough.
    /// </summary>
    public bool HavePayMent()
    {
        bool flag = true;
        if(PaymentStatus != null)
        {
            for (int i = 0; i < PaymentStatus.goldMineList.Count; ++i)
            {
                PaymentGoldMineRec goldmineInfo = PaymentStatus.goldMineList[i];
                if (!HasGoldmineExpired(goldmineInfo))
                {
                    flag = false;
                }
            }
        }

        return PaymentStatus != null && PaymentStatus.goldMineList.Count > 0 && flag == false;
    }

    /// <summary>
    /// Reads through the PaymentProxy registered in ProxyMgr rather than this instance and only
    /// considers ids that also have a GDS payment row; true if any of them is claimable now.
    /// </summary>
    public bool CanGetPayMentReward()
    {
        bool flag = false;
        List<string> ids = App.ProxyMgr.PaymentProxy.GetAllPaymnetIds();
        for (int i = 0; i < ids.Count; ++i)
        {
            string payid = ids[i];
            PaymentGoldMineRec goldmineInfo = App.ProxyMgr.PaymentProxy.GetGoldmine(payid);
            if (goldmineInfo != null && CanClaimGoldmine(goldmineInfo))
            {
                flag = true;
            }
        }

        return flag;
    }

    /// <summary>
    /// Without a status the first recharge counts as CLAIMED, which keeps NeedPopupFirstPayNotice
    /// from showing the popup.
    /// </summary>
    public FirstRechargeStatusType GetFirstChargeState()
    {
        if (_paymentStatus != null)
        {
            return _paymentStatus.frStatus;
        }

        return FirstRechargeStatusType.CLAIMED;
    }

    /// <summary>
    /// Outside FTE, and while the first-recharge gift is unclaimed, the popup shows once per day,
    /// each day starting at FirstPayNoticeRefreshHour. Today's boundary is server time minus
    /// seconds since midnight plus 4 hours, or yesterday's if that is still ahead. The popup shows
    /// if the saved time is earlier than the boundary. At 02:00 the boundary is yesterday 04:00, so
    /// a popup saved at yesterday 05:00 is not repeated but one saved at 03:00 is. With nothing
    /// saved the time is 0 and it shows.
    /// </summary>
    public bool NeedPopupFirstPayNotice()
    {
        if (!AppEnv.IsFTE)
        {
            FirstRechargeStatusType status = GetFirstChargeState();
            if (status != FirstRechargeStatusType.CLAIMED)
            {
                string key = GetFirstPayPrefKey();
                string str = PlayerPrefs.GetString(key);
                UInt64 time = 0u;
                if (str != string.Empty)
                {
                    time = UInt64.Parse(str);
                }
                DateTime savedDateTime = TimeFormatter.TimeToDateTime(time);

                DateTime nowDateTime = TimeFormatter.TimeToDateTime(App.ProxyMgr.ApplicationProxy.CurrentServerTime);
                int secOfDay = nowDateTime.Hour * 60 * 60 + nowDateTime.Minute * 60 + nowDateTime.Second;
                float refreshSeconds = App.ProxyMgr.ApplicationProxy.CurrentServerTime - (float)secOfDay + PaymentProxy.FirstPayNoticeRefreshHour * 60 * 60;
                float lastRefreshTime = refreshSeconds - 24 * 60 * 60;
                if ((float)App.ProxyMgr.ApplicationProxy.CurrentServerTime < refreshSeconds)
                {
                    refreshSeconds = lastRefreshTime;
                }

                return time < refreshSeconds;
            }
        }

        return false;
    }

    /// <summary>
    /// Scoped by realm, device and player, e.g.
    /// "FirstRechargePopTime;3;&lt;mobileId&gt;;&lt;playerId&gt;", so each player on a device keeps
    /// a separate popup time.
    /// </summary>
    string GetFirstPayPrefKey()
    {
        uint realmId = App.ProxyMgr.ApplicationProxy.user.currentRealmId;
        string mobileId = App.ProxyMgr.ApplicationProxy.mobileId;
        string playerId = App.ProxyMgr.PlayerProxy.playerId;
        return FirstPayNoticeTimeKey + ";" + realmId + ";" + mobileId + ";" + playerId;
    }

    public void SaveFirstPayPopTime()
    {
        // Stored as text; NeedPopupFirstPayNotice reads it back with UInt64.Parse, which throws
        // unless the text is an unsigned integer.
        PlayerPrefs.SetString(GetFirstPayPrefKey(), App.ProxyMgr.ApplicationProxy.CurrentServerTime.ToString());
    }

	//===================充值领金条========
	private RpContinuousRechargeQuest mContinuousRechargeQuestDat;
	/// <summary>
	/// Server time at which the last quest update arrived.
	/// </summary>
	private ulong mLastContinuousRechargeTime = 0;

	/// <summary>
	/// Replaces the quest data with the pushed response, then notifies listeners.
	/// </summary>
	private void OnRpContinuousRechargeQuest(object data)
	{
		mContinuousRechargeQuestDat = (RpContinuousRechargeQuest)data;
		mLastContinuousRechargeTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
		App.EventMgr.Post (EventId.ActivityContinuousChargeUpdate, null);
	}

	/// <summary>
	/// Returns the first quest whose day matches, or null. Day 0 holds the special reward for
	/// consecutive charging, which is why ActivityTotalDay is one less than the list count.
	/// </summary>
	private ContinuousRechargeQuest FindContinuousRechargeDatByDay(RpContinuousRechargeQuest quest_dat, int day)
	{
		int cnt = quest_dat.quests.Count;
		for(int i = 0; i < cnt; ++i)
		{
			ContinuousRechargeQuest quest = quest_dat.quests[i];
			if(quest.day == day)
			{
				return quest;
			}
		}

		return null;
	}

	public void AskClaimContinuousReward(int day,SocketMgr.SuccessCallback sc = null)
	{
		RqClaimContinuousQuest rq = RequestVO.Create<RqClaimContinuousQuest>();
		rq.day = day;
		App.SocketMgr.SendProto(RequestId.H_POST_CLAIM_CONTINUOUS_RECHARGE_QUEST, rq.rqData.seqNum, rq, true, sc);
	}

	//向后保證兼容，統一接口。保留兩個參數
	public object GetContinuousChargeInfo(string data_type, object param = null)
	{
		// Dispatches on data_type and returns a boxed value that the caller casts. Unknown keys,
		// the empty UpdateContinuousChargeInfo branch and unmatched statuses return null. Only
		// IsValid checks for missing data; the other keys read the quest response directly.
		// IsValid is true for startAt <= now <= closeAt, with both ends included.
		if(data_type == "IsValid")
		{
			if(null == mContinuousRechargeQuestDat)
				return false;

			if(App.ProxyMgr.ApplicationProxy.CurrentServerTime < ((double)mContinuousRechargeQuestDat.startAt))
				return false;
			
			if(App.ProxyMgr.ApplicationProxy.CurrentServerTime > ((double)mContinuousRechargeQuestDat.closeAt))
				return false;
			
			return true;
		}
		else if(data_type == "ActivityTotalDay")
		{
			return (mContinuousRechargeQuestDat.quests.Count - 1);
		}
		else if(data_type == "ActivityToday")
		{
			return mContinuousRechargeQuestDat.date;
		}
		else if(data_type == "NeedChargeCoinByDay")
		{
			// param must be a boxed int; unboxing any other type throws.
			int day = (int)param;
			ContinuousRechargeQuest quest = FindContinuousRechargeDatByDay(mContinuousRechargeQuestDat, day);
			return quest.needGold;
		}
		else if(data_type == "ChargedCoinToday")
		{
			return mContinuousRechargeQuestDat.todayRecharge;
		}
		else if(data_type == "GetRewardListByDay_DropVO")
		{
			int day = (int)param;
			ContinuousRechargeQuest quest = FindContinuousRechargeDatByDay(mContinuousRechargeQuestDat, day);
			List<DropItemVO> reward_list =  RewardParse.GetDropItemInfo(quest.rewards);
			return reward_list.ToArray();
		}
		else if(data_type == "GetRewardListByDay")
		{
			int day = (int)param;
			ContinuousRechargeQuest quest = FindContinuousRechargeDatByDay(mContinuousRechargeQuestDat, day);
			Reward[] reward_list =  quest.rewards.ToArray();
			return reward_list;
		}
		else if(data_type == "GetClaimStateByDay")
		{
			int day = (int)param;
			int cur_day = (int)GetContinuousChargeInfo("ActivityToday");
			ContinuousRechargeQuest quest = FindContinuousRechargeDatByDay(mContinuousRechargeQuestDat, day);
			if(null == quest)
				return "Closed";
			
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_CLAIMED)
				return "Claimed";
			
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_COMPLTED)
				return "CanClaim";

			// A day that is neither claimed nor completed needs charging if it is today, is closed
			// if it is earlier, and waits if it is later. With ActivityToday 3: day 2 is Closed,
			// day 3 NeedCharge, day 4 Wait; a day with no quest is Closed.
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_UNFINISHED)
			{
				if(day == cur_day)
					return "NeedCharge";
				else if(cur_day  > day)
					return "Closed";
				else
					return "Wait";
			}
		}
		else if(data_type == "UpdateContinuousChargeInfo")
		{
			
		}
		else if(data_type == "CanClaimRewardNow")
		{
			//特殊奖励领取情况
			string state_1 = (string)GetContinuousChargeInfo("GetClaimStateByDay", 0);
			//当天领取情况
			int cur_day = (int)GetContinuousChargeInfo("ActivityToday");
			string state_2 = (string)GetContinuousChargeInfo("GetClaimStateByDay", cur_day);
			// True when either the day-0 special reward or today's reward can be claimed.
			if(state_1 == "CanClaim" || state_2 == "CanClaim")
				return true;
			
			return false;
		}
		else if(data_type == "CountDownText")
		{
			double cur_time = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
			double close_time = mContinuousRechargeQuestDat.closeAt;
			// Seconds until close, truncated to int, then formatted for the countdown.
			int sec_till_close = (int)(close_time - cur_time);
			string str = TimeFormatter.FormatH2M2S2Trim(sec_till_close, 2);
			return str;
		}
		else if(data_type == "ContinuousChargedDays")
		{
			int days = mContinuousRechargeQuestDat.continueDay;
			int max = mContinuousRechargeQuestDat.additionNeedDay;
			// Capped at the days needed for the special reward, e.g. 9 charged days with 7 needed
			// gives 7.
			return (days > max) ? max : days;
		}
		else if(data_type == "ContinuousChargeTotalDayForSpecialReward")
		{
			return mContinuousRechargeQuestDat.additionNeedDay;
		}
		else if(data_type == "SpecialRewardClaimState")
		{
			// Reads day 0, the special reward, and maps its status to Claimed, CanClaim or
			// CantClaim.
			ContinuousRechargeQuest quest = FindContinuousRechargeDatByDay(mContinuousRechargeQuestDat, 0);
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_CLAIMED)
				return "Claimed";
			
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_COMPLTED)
				return "CanClaim";
			
			if(quest.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_UNFINISHED)
				return "CantClaim";
		}
		
		return null;
	}

    /// <summary>
    /// Gold mine ids from the current status that also have a GDS payment row; empty when there is
    /// no status.
    /// </summary>
    public List<string> GetAllPaymnetIds()
    {
        List<string> ids = new List<string>();
        if (_paymentStatus != null)
        {
            for (int i = 0; i < _paymentStatus.goldMineList.Count; ++i)
            {
                string id = _paymentStatus.goldMineList[i].id;
                if (payment.HasInstance(id))
                {
                    ids.Add(id);
                }
            }
        }
        return ids;
    }

    /// <summary>
    /// Linear search of the recharge records; returns the first with the id, or null.
    /// </summary>
    public PaymentRechargeRec GetRecharge(string id)
    {
        for (int i = 0; i < _paymentStatus.rechargeList.Count; ++i)
        {
            if (_paymentStatus.rechargeList[i].id == id)
            {
                return _paymentStatus.rechargeList[i];
            }
        }
        return null;
    }
    
    //对应商城商品
    Dictionary<string, PaymentStateMachine> productStateDic = new Dictionary<string, PaymentStateMachine>();

    ///查看指定商品是否锁住
    public bool HasLocked(string productId)
    {
        // A product with no state machine counts as unlocked.
        PaymentStateMachine sm = GetProductState(productId);
        return sm == null ? false : sm.IsLocked();        
    }

    PaymentStateMachine GetProductState(string productId)
    {
        PaymentStateMachine state = null;
        productStateDic.TryGetValue(productId, out state);
        return state;
    }

    /// <summary>
    /// Machines are keyed by GDS internal id. An existing machine is reused after asserting it is
    /// not locked and calling Reset; otherwise a new one is created and stored. Reset posts no
    /// PaymentLockState; the following RequestPay does.
    /// </summary>
    PaymentStateMachine CreateProductState(string productId)
    {
        PaymentStateMachine state = GetProductState(productId);
        if (state != null)
        {
            Utils.Assert(state.IsLocked() == false,"Buy new " + productId +" when locked");
            state.Reset();
        }
        else
        {
            state = new PaymentStateMachine(productId);
            productStateDic.Add(productId, state);
        }
        return state;

    }
    /// <summary>
    /// Maps the store product id back to the GDS internal id through products, since machines are
    /// keyed by internal id, then moves the machine to WaitServer. A machine already removed after
    /// a timeout is ignored.
    /// </summary>
    public void PurchaseFinish(string googleItemId)
    {
        ProductInfo p = products.Find((ProductInfo pr)=>
        {
            return pr.googleItem.productId == googleItemId;
        });
        Utils.AssertNotNull(p);
        PaymentStateMachine state = GetProductState(p.gds.internal_id);
        if (state != null)
        {
            state.PayFinish();
        }
    }

    /// <summary>
    /// Same lookup as PurchaseFinish; returns the machine to Idle so the product unlocks.
    /// </summary>
    public void PurchaseCancelOrFail(string googleItemId)
    {
        ProductInfo p = products.Find((ProductInfo pr) =>
        {
            return pr.googleItem.productId == googleItemId;
        });
        Utils.AssertNotNull(p);
        PaymentStateMachine state = GetProductState(p.gds.internal_id);
        if (state != null)
        {
            state.PayCancelOrFail();
        }
    }

    /// <summary>
    /// Ticks each machine's timeout and drops those now Idle. Keys are collected first and removed
    /// after the loop, because changing a Dictionary while enumerating it throws
    /// InvalidOperationException.
    /// </summary>
    public void UpdateLockState()
    {
        List<string> invalidPLockSm = null;
        foreach (KeyValuePair<string, PaymentStateMachine> pair in productStateDic)
        {
            pair.Value.Update();
            if (pair.Value.IsInvalid())
            {
                if (invalidPLockSm == null)
                {
                    invalidPLockSm = new List<string>();
                }
                invalidPLockSm.Add(pair.Key);              
            }
        }
        if (invalidPLockSm != null)
        {
            foreach (string key in invalidPLockSm)
            {
                productStateDic.Remove(key);
            }
        }
    }

    /// <summary>
    /// Returns whatever DI18n.Lookup writes to name, whether or not the lookup succeeds.
    /// </summary>
    public static string GetCommodityName(string productId)
    {
        string name;
        TryGetCommodityName(productId, out name);
        return name;
    }

    public static bool TryGetCommodityName(string productId, out string name)
    {
        // Looks up the key "payment.<productId>.name".
        return DI18n.Lookup("payment." + productId + ".name", out name);
    }

    public static string GetCommodityDesc(string productId)
    {
        return DI18n.T("payment."+productId+".name");
    }

    public static string GetCommodityPrice(int price)
    {
        // Price is in hundredths, so 1999 gives "19.99", formatted in the current culture.
        return (price / 100f).ToString("F2");
    }
    

    /// <summary>
    /// Locks the product before starting the store purchase. The machine moves to WaitPayResult and
    /// its timeout starts. Then the matching store item is bought with the player's realm id and
    /// player id.
    /// </summary>
    public void BuyCommodity(string commodityId, int amount)
    {
        PaymentStateMachine state = CreateProductState(commodityId);
        state.RequestPay();
        RpPlayer me = App.ProxyMgr.PlayerProxy.player;
        ProductInfo p = products.Find((ProductInfo pr) =>
        {
            return pr.gds.internal_id == commodityId;
        });
        Utils.AssertNotNull(p);
        WELTEVELPlatformDelegate.Purchase(p.googleItem,me.realmId.ToString(), me.id);
    }

}
