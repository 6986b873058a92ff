/*
 * Holds the latest daily kingdom quest list pushed by the server and answers UI queries about it.
 * DoInit subscribes OnRpDailyKingdomQuestList, which replaces questInfo and posts
 * DailyActivityQuestUpdate; the refresh, take and claim methods only send requests and change no
 * local state. Star reward state compares questInfo.score with thresholds from the
 * daily_quest_stars table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using proto_structs;
using common;

using GDSKit;

public class DailyKingdomQuestProxy : Proxy
{
	/// <summary>
	/// Result of GetRewardState; NOT_FINISH is an alias of UNFINISH with the same value 0, so the
	/// two compare equal.
	/// </summary>
	public enum RewardState : int
	{
		UNFINISH = 0,
		NOT_FINISH = UNFINISH,
		FINISH = 1,
		COLLECTED = 2,
	}

	/// <summary>
	/// Null until the first push arrives; the getters below check for null and return a default
	/// instead.
	/// </summary>
	public RpDailyKingdomQuests questInfo = null;

	public DailyKingdomQuestProxy() {}

	public override void DoInit()
	{ 
		this.RegisterNetworkHandlers();
	}

	public override void DoDestroy()
	{ 
		this.UnRegisterNetworkHandlers();
	}

	public void RegisterNetworkHandlers()
	{
		App.SocketMgr.AddListener((uint)common.ResponseId.DAILY_KINGDOM_QUEST_LIST, OnRpDailyKingdomQuestList);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener((uint)common.ResponseId.DAILY_KINGDOM_QUEST_LIST, OnRpDailyKingdomQuestList);
	}

	void OnRpDailyKingdomQuestList(object vo)
	{
		// A payload of another type yields null here, which wipes the previous list without
		// posting the update event.
		this.questInfo = vo as RpDailyKingdomQuests;
		if( questInfo != null)
		{
			App.EventMgr.Post(EventId.DailyActivityQuestUpdate, null);
		}
	}

	public void RefreshDailyKingdomQuest(DailyKingdomQuestRefreshType type)
	{
		RqRefreshDailyKingdomQuest rqRefreshDailyKingdomQuest = RequestVO.Create<RqRefreshDailyKingdomQuest>();
		rqRefreshDailyKingdomQuest.type = type;
		App.SocketMgr.SendProto((uint)common.RequestId.H_REFRESH_DAILY_KINGDOM_QUEST, rqRefreshDailyKingdomQuest.rqData.seqNum, rqRefreshDailyKingdomQuest, true, null, null);
	}

	public void AcceptDailyKingdomQuest(string questId, uint position)
	{
		RqDailyKingdomQuestOperation rqOperation = RequestVO.Create<RqDailyKingdomQuestOperation>();
		rqOperation.questId = questId;
		rqOperation.position = position;
		App.SocketMgr.SendProto((uint)common.RequestId.H_TAKE_DAILY_KINGDOM_QUEST, rqOperation.rqData.seqNum, rqOperation, true, null, null);
	}

	public void ClaimDailyKingdomQuest(string questId, uint position, SocketMgr.SuccessCallback cb)
	{
		RqDailyKingdomQuestOperation rqOperation = RequestVO.Create<RqDailyKingdomQuestOperation>();
		rqOperation.questId = questId;
		rqOperation.position = position;
		App.SocketMgr.SendProto((uint)common.RequestId.H_CLAIM_DAILY_KINGDOM_QUEST, rqOperation.rqData.seqNum, rqOperation, true, cb, null);
	}

	public void ClaimDailyKingdomQuestStarReward(string rewardKey, SocketMgr.SuccessCallback cb)
	{
		RqClaimDailyKingdomQuestReward rqClaim = RequestVO.Create<RqClaimDailyKingdomQuestReward>();
		rqClaim.rewardId = rewardKey;
		App.SocketMgr.SendProto((uint)common.RequestId.H_CLAIM_DAILY_KINGDOM_QUEST_REWARD, rqClaim.rqData.seqNum, rqClaim, true, cb, null);
	}

	public int GetKingdomQuestAcquireStar()
	{
		if(this.questInfo != null)
		{
			return (int)this.questInfo.score;
		}
		return 0;
	}

	public int GetKingdomQuestAcceptedCount()
	{
		if(this.questInfo != null)
		{
			return (int)this.questInfo.takenQty;
		}
		return 0;
	}

	public int GetKingdomQuestMaxAcceptedCount()
	{
		return 10;
	}

	public List<daily_quest_stars> GetAllRewardInfo()
	{
		return daily_quest_stars.Find((obj)=>{ return true; });
	}
	
	public int GetTotalRewardStars()
	{
		List<daily_quest_stars> objs = this.GetAllRewardInfo();
		// Reads the last row's quest_stars, so this is the total only when that row holds the
		// highest threshold; an empty table makes objs[Count-1] throw ArgumentOutOfRangeException.
		return objs[objs.Count-1].quest_stars;
	}

	public DailyKingdomQuest GetKingdomQuestInfoByJobID(string jobID)
	{
		if (this.questInfo == null)
		{
			return null;
		}
		foreach(DailyKingdomQuest quest in this.questInfo.quests)
		{
			if (quest.jobId == jobID)
			{
				return quest;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches each quest's position field, not its list order; the bounds check only limits index
	/// to 0..Count-1. With five quests, index 2 returns the quest whose position is 2, or null if
	/// none has it.
	/// </summary>
	public DailyKingdomQuest GetKingdomQuestInfoByIndex(int index)
	{
		if (this.questInfo == null || index < 0 || index > questInfo.quests.Count - 1)
		{
			return null;
		}
		foreach(DailyKingdomQuest quest in this.questInfo.quests)
		{
			if (quest.position == (uint)index)
			{
				return quest;
			}
		}
		return null;
	}

	public int GetKingdomFreeRefreshTimes()
	{
		if(this.questInfo != null)
		{
			return (int)this.questInfo.freeQty;
		}
		return 0;
	}

	/// <summary>
	/// Returns the level of the first vip row, in table order, whose flag string equals "TRUE"
	/// exactly (case-sensitive), or 999 when no row has it.
	/// </summary>
	public int GetAdvanceRefreshNeedVIP()
	{
		var allVips = vip.Find((obj)=>{ return true; });
		foreach(vip v in allVips)
		{
			if(v.vip_dailyquest_auto_legendary.Equals("TRUE"))
			{
				return v.vip_level;
			}
		}
		return 999;
	}

	public bool IsRewardColloected(string rewardKey)
	{
		// Without data a reward counts as collected, so GetRewardState can report COLLECTED but
		// never FINISH in that case.
		if(this.questInfo == null)
		{
			return true;
		}
		return this.questInfo.claimedRewards.Contains(rewardKey);
	}

	public RewardState GetRewardState(string rewardKey)
	{
		RewardState state = RewardState.UNFINISH;
		daily_quest_stars starReward = daily_quest_stars.GetInstance(rewardKey);
		// Example: score 30 against a threshold of 30 gives FINISH, or COLLECTED if rewardKey is
		// in claimedRewards; score 29 gives UNFINISH.
		if(GetKingdomQuestAcquireStar() >= starReward.quest_stars)
		{
			if(IsRewardColloected(rewardKey))
			{
				state = RewardState.COLLECTED;
			}
			else
			{
				state = RewardState.FINISH;
			}
		}
		else
		{
			state = RewardState.UNFINISH;
		}
		return state;
	}

	
	public bool IsKingdomQuestUnlock()
	{
		function_unlock kingdomQuest = function_unlock.GetInstance("daily_quest");
		return App.ProxyMgr.PlayerProxy.player.level >= kingdomQuest.player_level;
	}


	/// <summary>
	/// Checks quests first and returns true on the first COMPLETED one, then any star reward that
	/// is reached but not yet claimed.
	/// </summary>
	public bool IsKingdomQuestHaveCanClaimed()
	{
		if(this.questInfo == null)
			return false;
		foreach(DailyKingdomQuest quest in this.questInfo.quests)
		{
			if (quest.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED)
			{
				return true;
			}
		}
		List<daily_quest_stars> allRewards = this.GetAllRewardInfo();
		foreach(daily_quest_stars reward in allRewards)
		{
			if(this.GetRewardState(reward.quest_stars_name) == RewardState.FINISH)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Allowed only while some quest is still INITIAL; otherwise, including when no data has
	/// arrived, it shows the no-refresh dialog itself and returns false.
	/// </summary>
	public bool KingdomQuestCanRefresh()
	{
		if(this.questInfo == null)
		{
			App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, DI18n.T("popup.no_daily_quest_refresh"));
			return false;
		}
		foreach(DailyKingdomQuest quest in this.questInfo.quests)
		{
			if (quest.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_INITIAL)
			{
				return true;
			}
		}
		App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, DI18n.T("popup.no_daily_quest_refresh"));
		return false;
	}
}
