/*
 * Connects QuestMenu to quest data and button clicks. mQ is the quest from
 * QuestProxy.GetQuestInMenu; it is refetched on QuestsReceived and on open, but only redrawn on
 * QuestsDataUpdated. mClaiming counts the toasters a claim still has to hide. _guidingQuest blocks
 * guide clicks while a guide task or claim is running, and QuestGuideDone or the last ToasterHided
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMenuMediator : Mediator<QuestMenu>
{
	private Quest mQ;
	private int mClaiming;
	private bool _guidingQuest;
	
	public override void OnRegister()
	{
		base.OnRegister();
		AddListener(EventId.QuestsReceived, OnQuestsReceived);
		AddListener(EventId.QuestGuideDone, OnQuestGuideDone);
		AddListener(EventId.ToasterHided, OnQuestClaimFinished);
		AddListener(EventId.QuestsDataUpdated, OnQuestsDataUpdated);
		AddListeners();
	}
	
	/// <summary>
	/// Refreshes mQ and the view on every open.
	/// </summary>
	public override void OnOpen(object param)
	{
		base.OnOpen(param);	
		OnQuestsReceived(null);
		FTEMask.AddTrigger("QuestMenuClaimButton", View.btnClaim.gameObject);
	}
	
	public override void OnRemove()
	{	
		base.OnRemove();
	}
	
	private void AddListeners()
	{
		UIEventListener.Get(View.showQuestLookObj).onClick += this.OpenQuestView;
		UIEventListener.Get(View.showQuestInfoBtn).onClick += this.OpenQuestView;
		UIEventListener.Get(View.btnClaim.gameObject).onClick += this.ClaimReward;
		UIEventListener.Get(View.btnGuide.gameObject).onClick += this.GuideQuest;
	}
	
	private void OnQuestsReceived(object param)
	{
		mQ = App.ProxyMgr.QuestProxy.GetQuestInMenu();
		View.SetQuestLookData(mQ);
	}
	
	private void OnQuestGuideDone(object param)
	{
		ResetGuidingQuest();
	}
	
	/// <summary>
	/// Each hidden toaster lowers the count without going below zero; reaching zero ends the
	/// claim's block on guiding.
	/// </summary>
	private void OnQuestClaimFinished(object param)
	{
		if(mClaiming > 0 )mClaiming--;
		if(mClaiming == 0)
		{
			_guidingQuest = false;
		}
	}
	
	private void OnQuestsDataUpdated(object param)
	{
		View.SetQuestLookData(mQ);
	}

	/// <summary>
	/// A second tap while a claim is pending is ignored. Player exp and level are read before
	/// claiming so the toaster can show the pre-claim values. Drop types 1 to 3 become item icons.
	/// Each general among them adds one more toaster and one more to mClaiming, so two generals
	/// raise it from 1 to 3. The failure callback zeroes the count and unblocks guiding.
	/// </summary>
	private void ClaimReward(GameObject go)
	{
		_guidingQuest = true;
		if(mClaiming  != 0)
		{
			_guidingQuest = false;
			return;
		}
		mClaiming++;
		ulong exp = App.ProxyMgr.PlayerProxy.player.exp;
		uint lvl = App.ProxyMgr.PlayerProxy.player.level;
		Quest claimedQ = App.ProxyMgr.QuestProxy.GetQuest(mQ.questId);
		
		App.ProxyMgr.QuestProxy.ClaimReward(mQ.questId,delegate()
		{
			RewardToaster.QuestRewardToasterInfo reward = new RewardToaster.QuestRewardToasterInfo();
			reward.currentExp = exp;
			reward.currentLevel = lvl;
			reward.title = DI18n.T("toaster.claim_quest_reward");

			List<DropItemVO> items = new List<DropItemVO>();
			List<string> generalRewards = new List<string>();
			foreach(GDSKit.quest.composed_drop_content dropInfo in claimedQ.questGDS.drop_content) 
			{
				if(dropInfo.drop_type == 1 || dropInfo.drop_type == 2 || dropInfo.drop_type == 3)
				{
					proto_structs.Reward r = new proto_structs.Reward();
					r.type = (proto_structs.ItemType)dropInfo.drop_type;
					r.name = dropInfo.drop_name;
					r.num = (uint)dropInfo.drop_quantity;
					items.Add(RewardParse.GetDropItemInfo(r,DropItemVO.DropStyle.CountBelowIcon));
					
					if(r.type == proto_structs.ItemType.ITEM_GENERAL)
					{
						generalRewards.Add(r.name);
					}
				}
			}
			reward.dropVOs.AddRange(items);
			
			reward.goldReward = QuestProxy.GetResRewardByQuestGDS(claimedQ.questGDS,proto_structs.ItemType.ITEM_GOLD);
			reward.silverReward = QuestProxy.GetResRewardByQuestGDS(claimedQ.questGDS,proto_structs.ItemType.ITEM_SILVER);
			reward.foodReward = QuestProxy.GetResRewardByQuestGDS(claimedQ.questGDS,proto_structs.ItemType.ITEM_FOOD);
			reward.woodReward = QuestProxy.GetResRewardByQuestGDS(claimedQ.questGDS,proto_structs.ItemType.ITEM_WOOD);
			reward.expReward = (int)claimedQ.questGDS.quest_reward_exp;
			
			App.GUIMgr.ShowToaster(reward);
			
			foreach(string general in generalRewards)
			{
			
				mClaiming++;
				App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(general));
			}
			
		},delegate()
		{
			mClaiming = 0;
			_guidingQuest = false;
		});
	}
	
	private void ResetGuidingQuest()
	{
		_guidingQuest = false;
	}
	
	/// <summary>
	/// Starts a QuestGuideTask only when no guide or claim is running; _guidingQuest stays set
	/// until QuestGuideDone arrives.
	/// </summary>
	private void GuideQuest(GameObject go)
	{
		// 还在guide过程中,不响应点击事件
		if(_guidingQuest || mClaiming != 0)
		{
			return;
		}
		
		_guidingQuest = true;
		QuestGuideTask task = new QuestGuideTask(mQ);
		App.TaskMgr.Exec(task.Exec());
	}
	
	/// <summary>
	/// Opens the quest list with the menu's quest.
	/// </summary>
	private void OpenQuestView(GameObject go)
	{
		App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.QuestView, mQ, false});
	}
}
