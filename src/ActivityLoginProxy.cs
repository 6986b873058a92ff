/*
 * Keeps the latest account-login reward data from the server and answers UI questions about it.
 * DoInit subscribes OnRpRewardList to ACC_REWARDS responses and DoDestroy removes that listener.
 * Each response replaces rewardsData and posts ActivityLoginReward. Claimed-state checks combine
 * rewardsData with the player's accCounts and claimedAcc.
 */
using System;
using System.Collections.Generic;
using proto_structs;

public class ActivityLoginProxy : Proxy
{
	public proto_structs.RpAccRewards rewardsData = new proto_structs.RpAccRewards();

    public ActivityLoginProxy() { }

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
        App.SocketMgr.AddListener((int)common.ResponseId.ACC_REWARDS, OnRpRewardList);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener((int)common.ResponseId.ACC_REWARDS, OnRpRewardList);
    }

    #endregion

    #region 通讯

    public void OnRpRewardList(object rp)
    {
        // The whole payload is replaced, not merged, and the event is posted after the assignment
        // so listeners read the new data.
        rewardsData = rp as RpAccRewards;
        App.EventMgr.Post(EventId.ActivityLoginReward, null);
    }

    /// <summary>
    /// 获取登录奖励信息
    /// </summary>
	public void GetRewardList(SocketMgr.SuccessCallback sc = null )
	{
        RqData rqData = RequestVO.CreateEmpty();
        // Both requests carry an empty payload; only the success callback is forwarded, and the
        // failure callback is always null.
        App.SocketMgr.SendProto((int)common.RequestId.H_GET_ACC_REWARDS, rqData.seqNum, rqData, true, sc, null);
    }

    public void ClaimReward(SocketMgr.SuccessCallback sc = null)
    {
        RqData rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto((int)common.RequestId.H_CLAIM_ACC_REWARD, rqData.seqNum, rqData, true, sc, null);
    }

    public int GetRewardCount()
    {
        return rewardsData.rewardList.Count;
    }

    public AccReward GetRewardByIndex(int index)
    {
        // Out-of-range indexes, negative ones included, yield null rather than throwing.
        if(index >= 0 && index < rewardsData.rewardList.Count)
        {
            return rewardsData.rewardList[index];
        }
        return null;
    }

    public string GetSubTitle()
    {
        if(rewardsData.subject != null)
        {
            Dictionary<string, object> tDic = new Dictionary<string, object>();
            tDic.Add("login_reward_month", rewardsData.month);
            // subject is used as the translation key, with the month filled in under
            // login_reward_month.
            return DI18n.T(rewardsData.subject, tDic);
        }

        return string.Empty;
    }

    public bool IsRewardClaimed(int index)//根据index判断奖励是否已经领取
    {
        // Today's slot is accCounts - 1 once today is claimed, else accCounts. That slot follows
        // claimedAcc, and lower slots count as claimed. With accCounts 3 and today unclaimed,
        // indexes 0-2 are true, 3 follows claimedAcc and 4 is false.
        if((rewardsData.isTodayClaimed && index == App.ProxyMgr.PlayerProxy.player.accCounts - 1)
            || (!rewardsData.isTodayClaimed && index == (App.ProxyMgr.PlayerProxy.player.accCounts )))
        {
            return App.ProxyMgr.PlayerProxy.player.claimedAcc;
        }

        return index < App.ProxyMgr.PlayerProxy.player.accCounts;
    }

    public bool IsRewardCanCliaimedToday(int index)
    {
        // Only today's slot, located as in IsRewardClaimed, can be claimable, and only while
        // claimedAcc is false.
        if ((rewardsData.isTodayClaimed && index == App.ProxyMgr.PlayerProxy.player.accCounts - 1)
            || (!rewardsData.isTodayClaimed && index == (App.ProxyMgr.PlayerProxy.player.accCounts)))
        {
            return !App.ProxyMgr.PlayerProxy.player.claimedAcc;
        }
        
        return false;
    }

    public bool IsTodayClaimed()
    {
        return App.ProxyMgr.PlayerProxy.player.claimedAcc;
    }
    #endregion
}
