/*
 * Keeps the daily activity quests, claimed reward ids and update time from the server, and sends
 * claim and list requests. Each ACTIVITY_QUESTS response replaces these fields, writes the score
 * into the DailyActivityData singleton, has it sort its quest list and then posts
 * DailyActivityQuestUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;
using common;
using GDSKit;

public class DailyActivityProxy : Proxy
{

    public List<ActivityQuest> allquests = new List<ActivityQuest>();
    public List<string> claimedreward = new List<string>();
	public long lastUpdateAt;
	public DailyActivityProxy(): base()
	{ }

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
		App.SocketMgr.AddListener(ResponseId.ACTIVITY_QUESTS,  OnRpActivityQuest);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener(ResponseId.ACTIVITY_QUESTS,  OnRpActivityQuest);
	}

   
    public bool CanClaimReward()
    {
        // True as soon as any configured reward is in the FINISH state in DailyActivityData.
        List<dailyactivity_reward> rewards = dailyactivity_reward.Find(obj => { return true; });
        foreach(dailyactivity_reward item in rewards)
        {
            if(DailyActivityData.GetInstance().GetRewardState(item.dailyactivity_reward_name) == DailyActivityData.RewardState.FINISH)
            {
                return true;
            }
        }
        return false;
    }

    public void RequestClaimReward(string rewardKey, SocketMgr.SuccessCallback successcb)
    {
        RqClaimActivityQuest rq = RequestVO.Create<RqClaimActivityQuest>();
        rq.rewardId = rewardKey;
        App.SocketMgr.SendProto(RequestId.H_PUT_CLAIM_ACTIVITY_QUEST, rq.rqData.seqNum, rq, true, successcb);
    }

    public void RequestActivityQuestList()
    {
        RqData rq = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(RequestId.H_GET_ACTIVITY_QUEST_LIST, rq.seqNum, rq, true);
    }

    private void OnRpActivityQuest(object vo)
    {
        RpActivityQuests rp = vo as RpActivityQuests;
        DailyActivityData data = DailyActivityData.GetInstance();
        data.CurrentScore = (int)rp.score;
        // The lists are replaced by the response's own lists, not merged.
        allquests = rp.quests;
        claimedreward = rp.claimed;
		lastUpdateAt = rp.updatedAt;

        data.SortQuestList();
		App.EventMgr.Post(EventId.DailyActivityQuestUpdate, null);
    }
}
