/*
 * Holds the daily activity quest list loaded from game data and answers questions about quest
 * progress and reward states by looking up the daily activity proxy's server lists. A single
 * instance is created lazily by GetInstance, which loads and sorts the quests right away.
 * TotalScore is fixed at load time, while CurrentScore is written by other code and compared
 * against each reward's score threshold in GetRewardState. Quest lookups are by quest name; a
 * quest or reward missing from the proxy counts as zero progress, incomplete, or not collected.
 */
using System.Collections.Generic;
using GDSKit;
using proto_structs;

public class DailyActivityData 
{
	public List<dailyactivity_quest> DailyActivityList = new List<dailyactivity_quest>();

	private DailyActivityData()
	{
	}

	private static DailyActivityData _instance = null;
	/// <summary>
	/// The first call builds the instance and loads it from game data, so the list and TotalScore
	/// are ready before anything reads them.
	/// </summary>
	public static DailyActivityData GetInstance()
	{
		if (_instance == null) 
		{
			_instance = new DailyActivityData();
			_instance.InitFromGDS();
		}
		return _instance;
	}
	
	public int TotalScore {get;private set;}
	public int CurrentScore {get;set;}

	//每日任务状态
	public enum RewardState
	{ 
		UNFINISH = 0,
		FINISH = 1,
		COLLECTED = 2,
	};

	public enum RewardType
	{
		ITEM = 1,
		FRAGMENT = 2,
		GOLD = 3,
	};
	
	public void InitFromGDS()
	{
		// In publication builds the quest named dailyactivity_luckydraw is dropped; every other
		// quest is kept.
		DailyActivityList = dailyactivity_quest.Find(obj => {
			if (AppEnv.IsPublication)
				return obj.dailyactivity_name != "dailyactivity_luckydraw";
			return true;
		});
		// Sorting reads completion from the proxy, so the order reflects the proxy data at the
		// moment of loading.
		SortQuestList();

		TotalScore = 0;
		// Loading resets CurrentScore to 0, so any score written earlier is lost when this runs
		// again.
		CurrentScore = 0;
		foreach(dailyactivity_quest dq in DailyActivityList)
		{
			// TotalScore is the maximum score possible: for example, a quest worth 5 points that
			// can be done 4 times adds 20.
			TotalScore += dq.dailyactivity_score * dq.dailyactivity_maxcount;
		}
	}

	public void SortQuestList()
	{
		// Incomplete quests come before completed ones, and within each group lower
		// dailyactivity_order comes first. For example, an incomplete quest with order 2 sorts
		// ahead of a completed quest with order 1. The stable sort keeps equal entries in their
		// loaded order.
		Utils.StableSort(DailyActivityList, (data1, data2) => 
			{
				if (IsQuestComplete(data1.dailyactivity_name) && !IsQuestComplete(data2.dailyactivity_name))
					return 1;
				if (IsQuestComplete(data2.dailyactivity_name) && !IsQuestComplete(data1.dailyactivity_name))
					return -1;
				return data1.dailyactivity_order - data2.dailyactivity_order;
			}
		);
	}

	public bool IsQuestComplete(string questKey)
	{
		ActivityQuest questInfo = App.ProxyMgr.DailyActivityProxy.allquests.Find((ActivityQuest data) =>{
			return data.questId == questKey;
		});

		if(questInfo != null)
		{
			// Completion needs exact equality of current and maximum progress.
			return questInfo.curProcess == questInfo.maxProcess;
		}
		return false;
	}

	public int GetQuestProgress(string questKey)
	{
		ActivityQuest questInfo = App.ProxyMgr.DailyActivityProxy.allquests.Find((ActivityQuest data) =>{
			return data.questId == questKey;
		});
		if(questInfo != null)
		{
			return (int)questInfo.curProcess;
		}
		return 0;
	}

	public int GetQuestProgressMax(string questKey)
	{
		ActivityQuest questInfo = App.ProxyMgr.DailyActivityProxy.allquests.Find((ActivityQuest data) =>{
			return data.questId == questKey;
		});
		if(questInfo != null)
		{
			return (int)questInfo.maxProcess;
		}
		return 0;
	}


	public bool IsRewardColloected(string rewardKey)
	{
		// List.Find returns null when the key is absent, so the comparison below is true only when
		// the key is in the claimed list.
		string rewardState = App.ProxyMgr.DailyActivityProxy.claimedreward.Find((string obj) => {
			return obj == rewardKey;
		});
		return rewardState == rewardKey;
	}
	
	public RewardState GetRewardState(string rewardKey)
	{
		RewardState state = RewardState.UNFINISH;
		dailyactivity_reward gdsInfo = dailyactivity_reward.GetInstance(rewardKey);
		// The reward must be reached before its collected state matters: a collected key below the
		// score threshold still reports UNFINISH.
		if (CurrentScore >= gdsInfo.need_dailyactivity_score)
		{
			if (IsRewardColloected(rewardKey))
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

	//转换成icon显示所需的信息
	public DropItemVO GetDropItemInfoFromGDS(dailyactivity_reward.composed_dailyactivity_reward_content gdsInfo)
	{
		// Builds a Reward from the table row's type, name and quantity so that RewardParse can
		// produce the icon data in the count-beside-icon style.
		Reward reward = new Reward{type = (ItemType)gdsInfo.reward_type, name = gdsInfo.reward_name, num = (uint)gdsInfo.item_quantity};
		return RewardParse.GetDropItemInfo(reward,DropItemVO.DropStyle.CountBesidesIconNoScale);
	}
}
