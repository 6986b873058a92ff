/*
 * Keeps the player's quest state from the server's QUESTS responses. OnRpQuests stores the raw
 * response, rebuilds the open-quest list from its ongoing entries sorted by configured order, and
 * then posts QuestsReceived. Completed quests are kept only as ids and are turned into new Quest
 * objects through GetQuest on every query. DoInit registers the network handler, and DoDestroy
 * removes it and drops the stored response. Quest.progress formats a "current/target" string whose
 * source depends on the quest's configured quest_type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GDSKit;
using proto_structs;

public class QuestProxy: Proxy
{
	/// <summary>
	/// Refilled from scratch by each QUESTS response and kept in ascending quest_order.
	/// </summary>
	List<Quest> mOpenQuests = new List<Quest>();
	/// <summary>
	/// Last QUESTS response; null before the first one arrives and after DoDestroy.
	/// </summary>
	private RpQuests mQuests = null;

	public bool bGuideToCityInfoMenu = false;

	public override void DoInit()
	{
		RegisterNetworkHandlers();
	}

	public override void DoDestroy()
	{
		UnRegisterNetworkHandlers();
		mQuests = null;
	}


	public void RegisterNetworkHandlers()
	{
		App.SocketMgr.AddListener(common.ResponseId.QUESTS, OnRpQuests);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener(common.ResponseId.QUESTS, OnRpQuests);
	}
	

	/// <summary>
	/// Completed quests take priority: a Quest built from the first completed id, else the first
	/// open quest (lowest quest_order), else null.
	/// </summary>
	public Quest GetQuestInMenu()
	{
		Quest quest = null;
		if (mQuests != null && mQuests.completedQuests != null && mQuests.completedQuests.Count > 0)
		{
			quest = GetQuest(mQuests.completedQuests[0]);
		}
		else if (mOpenQuests != null && mOpenQuests.Count > 0)
		{
			quest = mOpenQuests[0];
		}
		return quest;
	}


	/// <summary>
	/// Completed quests come first, each rebuilt from config as completed, followed by the open
	/// quests in sorted order. Needs a QUESTS response to have been handled, since mQuests is read
	/// directly.
	/// </summary>
	public List<Quest> GetAllQuests()
	{
		List<Quest> questList = new List<Quest>();
		foreach (uint id in mQuests.completedQuests)
		{
			questList.Add(GetQuest(id));
		}
		questList.AddRange(mOpenQuests);
		return questList;
	}

	public int GetCompletedQuestsCount()
	{
		if (mQuests != null && mQuests.completedQuests != null && mQuests.completedQuests.Count > 0)
		{
			return mQuests.completedQuests.Count;
		}
		return 0;
	}

	/// <summary>
	/// Counts completed quests only, building a new Quest per id just to read its type.
	/// </summary>
	public int GetCompletedQuestsCountByType(Quest.QuestType type)
	{
		int ret = 0;
		foreach (uint id in mQuests.completedQuests)
		{
			if (GetQuest(id).type == type)
			{
				ret ++;
			} 
		}
		return ret;
	}

	public List<Quest> GetAllQuestsByType(Quest.QuestType type)
	{
		List<Quest> AllQuests = GetAllQuests();
		// && binds tighter than ||, so in publication builds a match also needs quest_type other
		// than "luckydraw"; in other builds only the type is compared.
		return AllQuests.FindAll(q => (AppEnv.IsPublication && q.questGDS.quest_type != "luckydraw"  && q.type == type || !AppEnv.IsPublication && q.type == type));
	}
	public bool PeekQuestByTypeString(string typeString)
	{
		List<Quest> AllQuests = GetAllQuests();
		// Compares the enum name exactly, e.g. "Research", and is case-sensitive, unlike the parse
		// in GetQuest.
		return null != AllQuests.Find(obj => obj.type.ToString() == typeString);
	}
	
	/// <summary>
	/// Sums drop_quantity over the drop entries whose drop_type equals the numeric ItemType;
	/// matches of 100 and 50 give 150, and no match gives 0.
	/// </summary>
	public static int GetResRewardByQuestGDS(quest q, ItemType type)
	{
		int ret = 0;
		foreach(quest.composed_drop_content drop in q.drop_content)
		{
			if ((int)type == drop.drop_type)
			{
				ret += drop.drop_quantity;
			}
		}
		return ret;
	}

	//will create new instance with default value
	public Quest GetQuest(uint id, bool isCompleted = true, uint curProgress = 0)
	{
		Quest quest = new Quest();
		quest.questId = id;
		quest.questGDS = App.GDSMgr.Getquest((int)id);
		quest.isCompleted = isCompleted;
		quest.curProgress = curProgress;
		// quest_sort is parsed into QuestType ignoring case; a value that matches no enum name
		// makes Enum.Parse throw.
		quest.type = (Quest.QuestType)Enum.Parse(typeof(Quest.QuestType), quest.questGDS.quest_sort, true);
		return quest;
	}

	public void ClaimReward(uint questId, SocketMgr.SuccessCallback successCallback = null, SocketMgr.FailCallbak failCallback = null)
	{
		RqClaimQuest vo = RequestVO.Create<RqClaimQuest>();
		vo.id = questId;
		App.SocketMgr.SendProto(common.RequestId.H_PUT_CLAIM_QUEST, vo.rqData.seqNum, vo , true, () =>
		{
            // The reward sound plays before the caller's success callback; a failure goes straight
            // to failCallback without the sound.
            App.SoundMgr.Play("se_other_reward");
			if (successCallback != null)
			{
				successCallback();
			}
		} , failCallback);
	}


	void OnRpQuests(System.Object vo)
	{
		mQuests = vo as RpQuests;
		mOpenQuests.Clear();
		foreach (RpOnGoingQuest quest in mQuests.onGoingQuests)
		{
			// Ongoing entries are marked not completed, and their completedCount becomes
			// curProgress.
			mOpenQuests.Add(GetQuest(quest.questId, false, quest.completedCount));
		}

		mOpenQuests.Sort((a, b) =>
		{
			return a.questGDS.quest_order.CompareTo(b.questGDS.quest_order);
		});

		// Listeners are notified only after the list has been rebuilt and sorted.
		App.EventMgr.Post(EventId.QuestsReceived, null);
	}

}

public class Quest 
{
	public uint questId;
	public quest questGDS;
	public uint curProgress;
	public QuestType type; 
	public bool isCompleted;

	public Quest(){}

	public string progress
	{
		get 
		{
			// param2 wins when positive, else param1: param1 5 with param2 0 gives a target of 5.
			int target = questGDS.quest_target_param2 > 0 ? questGDS.quest_target_param2 : questGDS.quest_target_param1;
			switch(questGDS.quest_type)
			{
				case "build":
					// Build quests use a target of 1 and go on to the completion check below,
					// giving "curProgress/1" while open and "1/1" once done.
					target = 1;
					break;
				case "player_level":
                    // The player level is not capped here, so a level 12 player with target 10
                    // reads "12/10".
                    return App.ProxyMgr.PlayerProxy.player.level + "/" + target;
				case "general_level":
					int genLv = 0;
					GeneralProxy proxy = App.ProxyMgr.GeneralProxy;
					foreach (General g in proxy.GeneralList.generalList)
					{
						// Takes the highest level among all generals and caps it at the target:
						// levels 3 and 7 with target 5 give "5/5".
						genLv = Math.Max(genLv, g.level);
					}
					if (genLv > target)
					{
						genLv = target;
					}
                    return genLv + "/" + target;
				case "general_enhance_level":
					int enLv = 0;
					GeneralProxy proxy1 = App.ProxyMgr.GeneralProxy;
					foreach (General g in proxy1.GeneralList.generalList)
					{
						enLv = Math.Max(enLv,  g.enhanseTimes);
					}
					if (enLv > target)
					{
						enLv = target;
					}
                    return enLv + "/" + target;
				case "general_skill_level":
					// The highest general skill level is shown as "target/target" once it exceeds
					// the target.
					uint fen = App.ProxyMgr.GeneralProxy.GetTheMaxGeneralSkillLevel();
					if (fen > target)
					{
                        return target + "/" + target;
					}
                    return fen + "/" + target;
				case "research":
					// Looks up the level of the research named by quest_target and caps it at the
					// target.
					int researchLevel = App.ProxyMgr.ResearchProxy.GetResearchLevel(questGDS.quest_target);
					if (researchLevel > target)
					{
						researchLevel = target;
					}
                    return researchLevel + "/" + target;
				default:
					break;
			}

			// For build and every unlisted type, open quests show the server-sent progress and
			// completed ones show the full target.
			if (!isCompleted)
			{
				return curProgress + "/" + target;
			}
            return target + "/" + target;
		}
	}



	/// <summary>
	/// Member names must match the quest_sort config values, ignoring case, because GetQuest parses
	/// those values into this enum.
	/// </summary>
	public enum QuestType
	{
		Construction = 0,
		Research	,
		General		,
		Military	,
		Other		,
		
	}

}
