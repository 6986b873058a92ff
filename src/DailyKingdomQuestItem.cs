/*
 * Fills one daily kingdom quest row from a server DailyKingdomQuest. It shows the name and
 * progress, the reward icon, status-dependent buttons, the countdown bar and a centered star
 * rating taken from the quality table. The reward DropItem and the award effect are created once
 * per row and reused when SetData runs again. The button handlers are reassigned on every call, so
 * they always act on the latest quest data. Claiming calls the optional animation callback with
 * the quest position and star count.
 */
using System;
using UnityEngine;
using proto_structs;
using GDSKit;
using System.Collections.Generic;

public class DailyKingdomQuestItem : MonoBehaviour
{
	public UILabel 	lblName;
	public UILabel 	lblProgress;

	public GameObject	dropItemRoot;

	public GUIAnchor	anchorStarRoot;

	public UIButton	btnAcceptQuest;
	public UIButton	btnClaimAward;
	public UIButton	btnSpeedUp;

	public UILabel	lblAcceptQuest;
	public UILabel	lblClaimAward;
	public UILabel	lblSpeedUp;

	public UIProgressBar	progressJob;
	public UILabel			lblJobTime;

	public GameObject awardEffectTemp;
	private GameObject awardEffect;

	private Action<int,int> animHandle;
	private DropItem rewardItem;

	public void SetData(DailyKingdomQuest questData,DropItem template,Action<int,int> animCb = null)
	{
		// A null quest leaves the row exactly as it was.
		if(questData == null)
			return;

		animHandle = animCb;

		var qualityInfo = daily_quest_quality.GetInstance((int)questData.quality);

		// The reward item is cloned from the template only the first time, and the award effect is
		// parented under it. Later calls reuse both instead of adding more children.
		if (rewardItem == null)
		{
			var itemObj = GameObject.Instantiate(template.gameObject);
			rewardItem = itemObj.GetComponent<DropItem>();

			awardEffect = GameObject.Instantiate(awardEffectTemp);

			Utils.AddChildAndReset(dropItemRoot, rewardItem.gameObject);
			Utils.AddChildAndReset(itemObj, awardEffect);
		}

		//任务名称 任务描述
		if(questData.curProcess < questData.maxProcess)
		{
			lblName.text = "[c4b596]" + DI18n.T("daily_quest." + questData.questId + ".name");
			lblProgress.text = "[F0C067]" + questData.curProcess.ToString() + "/" + questData.maxProcess.ToString();
		}
		else
		{
			lblName.text = "[15D740]" + DI18n.T("daily_quest." + questData.questId + ".name");
			lblProgress.text = "[15D740]" + questData.curProcess.ToString() + "/" + questData.maxProcess.ToString();
		}

		// Progress text appears only while a quest is running or completed, so it stays hidden for
		// quests not yet accepted.
		lblProgress.gameObject.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED 
			|| questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED);

		var rewardDropInfo = RewardParse.GetDropItemInfo(questData.reward,DropItemVO.DropStyle.CountRightBottom);
		rewardItem.SetData(rewardDropInfo);

		//任务状态相关UI
		btnAcceptQuest.gameObject.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE);
		btnSpeedUp.gameObject.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED);
		btnClaimAward.gameObject.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED);	
		awardEffect.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED);

		//按钮事件
		UIEventListener.Get(btnAcceptQuest.gameObject).onClick = go =>
		{
			// When the accepted count has reached the maximum, a limit popup is shown and no
			// accept request is sent.
			if(App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestMaxAcceptedCount() <= App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestAcceptedCount())
			{
				App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, DI18n.T("popup.daily_quest_limit"));
				return;
			}
			App.ProxyMgr.DailyKingdomQuestProxy.AcceptDailyKingdomQuest(questData.questId,questData.position);
		};

		UIEventListener.Get(btnClaimAward.gameObject).onClick = go =>
		{
			App.SoundMgr.Play("se_other_reward");

			// The toaster and the star animation run only inside the claim callback, after the
			// proxy calls it back.
			App.ProxyMgr.DailyKingdomQuestProxy.ClaimDailyKingdomQuest(questData.questId,questData.position,
			() => {
			var param = new Dictionary<string,object>();
				param.Add("quest_reward_quantity",questData.reward.num);
				param.Add("reward_type",DI18n.T(RewardParse.rewardName[questData.reward.type]));
				App.GUIMgr.ShowTextToaster(DI18n.T("toaster.collect_daily_quest_rewards",param));

				if(animHandle != null)
					animHandle((int)questData.position,qualityInfo.quest_stars);
			});
		};

		UIEventListener.Get(btnSpeedUp.gameObject).onClick = go =>
		{
			App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish,new Tupple<string, Action>(questData.jobId,null));
		};

		lblAcceptQuest.text = DI18n.T("button.start_quest");
		lblClaimAward.text = DI18n.T("button.claim");
		lblSpeedUp.text = DI18n.T("button.speedup");

		//进行中的倒计时信息
		progressJob.gameObject.SetActive(questData.status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED);
		// This is the time left until runAt, based on server time, clamped at 0 so finished jobs
		// show zero.
		int runAt = (int)(questData.runAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
		if(runAt < 0)
		{
			runAt = 0;
		}
		// The bar shows the fraction of time remaining. For example, 300 left with an
		// auto_finish_time of 600000 gives 300 × 1000 / 600000 = 0.5.
		progressJob.value = runAt * 1000f / qualityInfo.auto_finish_time;
		lblJobTime.text = TimeFormatter.FormatH2M2S2Trim(runAt);

		//计算星级的位置
		{
		GameObject star1 = Utils.FindChild(anchorStarRoot.gameObject, "star1");
		UISprite star1Sprite = star1.GetComponent<UISprite>();
		// The starting x value centers the visible stars. With an anchor width of 200, a star
		// width of 30 and 3 stars, it is (200 − 90) / 2 = 55.
		float posX = (anchorStarRoot.Width - star1Sprite.width * qualityInfo.quest_stars) * 0.5f;

		// All five star slots are placed one star width apart, at 55, 85, 115, 145 and 175 in the
		// example. Only the first quest_stars slots stay active.
		for(int i = 0; i < 5; i++)
		{
			GameObject star = Utils.FindChild(anchorStarRoot.gameObject, "star" + (i+1).ToString());
			star.SetActive(i <= qualityInfo.quest_stars - 1);
			star.transform.localPosition = new Vector3(posX, 0, 0);

			posX += star1Sprite.width; 
		}
		}
	}

}
