/*
 * Tracks cumulative-recharge activities sent by the server and derives the current activity's
 * reward tiers, progress and claim states for display. DoInit subscribes
 * OnRpSumRechargeActivityInfo to SUM_RECHARGE_ACTIVITY_LIST responses, and that handler stores the
 * list and posts ActivitySumRechargeUpdate. Every query goes through GetNowActivity, which picks
 * an activity from the stored list by server time, so results can change as time passes without
 * new data. Tiers are addressed by a zero-based rank into rewardsInfoList and claimStatus.
 */
using System.Collections.Generic;
using proto_structs;

public class ActivitySumRechargeProxy : Proxy
{
    /// <summary>
    /// Numbered from 1, so a default-valued RewardState (0) matches none of these members.
    /// </summary>
    public enum RewardState
    {
        CannotClaim = 1,
        CanClaim = 2,
        Claimed = 3
    }

    public ActivitySumRechargeProxy()
    {


    }



    #region 注册消息回调

    public override void DoInit()
    {
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }


    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(
            (int)common.ResponseId.SUM_RECHARGE_ACTIVITY_LIST, OnRpSumRechargeActivityInfo);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(
            (int)common.ResponseId.SUM_RECHARGE_ACTIVITY_LIST, OnRpSumRechargeActivityInfo);
    }

    #endregion

    private RpSumRechargeActivityInfoList sumRecharegeActivityInfoList;

    public void RequestClaimReward(int rank, SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        // With no selected activity the method returns without sending and without calling either
        // callback. Otherwise the rank is sent as pos together with the id of the activity
        // GetNowActivity picks.
        if (GetNowActivity() == null)
        {
            return;
        }

        RqClaimSumRecharge rqData = RequestVO.Create<RqClaimSumRecharge>();
        rqData.pos = (uint)rank;
        rqData.id = GetNowActivity().id;

        App.SocketMgr.SendProto(
            (int)common.RequestId.H_PUT_CLAIM_SUMRECHARGE,
            rqData.rqData.seqNum, rqData, true,
            sc, fc);
    }

    public void OnRpSumRechargeActivityInfo(object rp)
    {
        // A null response is ignored, which keeps the previous list and posts no event.
        if (rp != null)
        {
            sumRecharegeActivityInfoList = rp as RpSumRechargeActivityInfoList;
            App.EventMgr.Post(EventId.ActivitySumRechargeUpdate, null);
        }
    }

    private SumRechargeActivityInfo GetNowActivity()
    {
        if (sumRecharegeActivityInfoList == null)
        {
            return null;
        }

        long nowTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;

        // Sorts the stored list in place by start time on every call, so the first match below is
        // the earliest-starting one.
        sumRecharegeActivityInfoList.sumRechargeActivityInfoList.StableSort(
                (SumRechargeActivityInfo a, SumRechargeActivityInfo b) => 
                    {
                        return (int)a.start - (int)b.start; 
                    } 
            );

        //开始时间最早排在最前
        //起始时间早的排在前面
        foreach (SumRechargeActivityInfo activity in sumRecharegeActivityInfoList.sumRechargeActivityInfoList)
        {
            // Returns the first activity whose start or end is still ahead. Take A (start 100, end
            // 200) and B (300, 400) at time 250: A is passed over and B is returned even though it
            // has not begun.
            if (nowTime < activity.start ||
                nowTime < activity.end)
            {
                return activity;
            }
        }

        return null;
    }

    public bool IsActivityShow()
    {
        SumRechargeActivityInfo nowActiviy = GetNowActivity();

        if (nowActiviy == null)
        {
            return false;
        }

        long nowTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;

        // Shown only while now lies within start..end inclusive, so at time 250 in the example
        // above B is returned but not shown.
        return (nowTime >= nowActiviy.start &&
                nowTime <= nowActiviy.end);
    }

    public int GetRewardListRankCount()
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            return 0;
        }

        return sumRecharegeActivityInfo.rewardsInfoList.Count;
    }

    public List<Reward> GetRewardsByRank(int rank)
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            List<Reward> tRewards = new List<Reward>();
            return tRewards;
        }

        // rank is not bounds-checked here; callers iterate from 0 up to below
        // GetRewardListRankCount().
        return sumRecharegeActivityInfo.rewardsInfoList[rank].rewards;
    }

    public int GetRewardListNeedRechargeByRank(int rank)
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            return 0;
        }

        return (int)sumRecharegeActivityInfo.rewardsInfoList[rank].amount;
    }

    public int GetCurrentRechargeGold()
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            return 0;
        }

        return (int)sumRecharegeActivityInfo.currentAmount;
    }

    public string GetProgressTextByRank(int rank)
    {
        int curGold = GetCurrentRechargeGold();
        int needGold = GetRewardListNeedRechargeByRank(rank);

        // Reaching the target exactly counts as done; the two formats differ only in their
        // bracketed prefixes.
        if (curGold >= needGold)
        {
            return string.Format("[15d740]{0}/{1}", GetCurrentRechargeGold(), GetRewardListNeedRechargeByRank(rank));
        }
        else
        {
			return string.Format("[fff8ca]{0}[f0c067]/{1}", GetCurrentRechargeGold(), GetRewardListNeedRechargeByRank(rank));
        }
    }

    public RewardState GetRewardStateByRank(int rank)
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            return RewardState.CannotClaim;
        }

        int needGold = GetRewardListNeedRechargeByRank(rank);
        int curGold = GetCurrentRechargeGold();

        if (curGold < needGold)
        {
            return RewardState.CannotClaim;
        }

        // A claimStatus of 0 marks a reached tier as unclaimed, and any other value reads as
        // Claimed. For example, 500 recharged against a 300 target with status 0 gives CanClaim.
        if (sumRecharegeActivityInfo.claimStatus[rank] == 0)
        {
            return RewardState.CanClaim;
        }

        return RewardState.Claimed;
    }

    public string GetRemainTimeText()
    {
        SumRechargeActivityInfo sumRecharegeActivityInfo = GetNowActivity();

        if (sumRecharegeActivityInfo == null)
        {
            return string.Empty;
        }

        long nowTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        long endTime = sumRecharegeActivityInfo.end;

        // Time left until end, narrowed to int before formatting.
        int remainTime = (int)(endTime - nowTime);

        return TimeFormatter.FormatH2M2S2Trim(remainTime, 2);
    }

    public bool HasCanClaimReward()
    {
        SumRechargeActivityInfo activity = GetNowActivity();

		if(activity == null)
		{
			return false;
		}
		
        int count = GetRewardListRankCount();
        // Stops at the first tier in CanClaim state; each check re-runs GetNowActivity and its
        // sort.
        for (int i = 0; i < count; i++)
        {
            if (GetRewardStateByRank(i) == RewardState.CanClaim)
            {
                return true;
            }
        }

        return false;
    }
}
