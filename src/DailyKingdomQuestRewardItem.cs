/*
 * Shows one star-count reward for daily kingdom quests in the state supplied by
 * DailyKingdomQuestProxy.RewardState. It follows the same icon, ring and effect rules as the daily
 * activity reward, but the score label color is never changed here. Clicking it opens the shared
 * collect dialog with the star reward name and the type "kingdom".
 */
using UnityEngine;
using GDSKit;

public class DailyKingdomQuestRewardItem : MonoBehaviour
{
	public daily_quest_stars GdsInfo { get; set; }

	public UILabel		lblScore;
	public UISprite		sprRewardIcon;
	public UISprite 	sprBackRing;
	public GameObject	effectS;
	public GameObject	effectM;
	public GameObject	effectL;

	private static Color Nomal_Text_Color = new Color(146f/255,119f/255,63f/255);
	private static Color CanCollect_Text_Color = new Color(240f/255,192/255f,103f/255f);
	private static Color Finish_Ring_Color = new Color(250.0f / 255f,187.0f / 255f,48.0f / 255f);
	private static Color Collected_Ring_Color = new Color(114f/255,56f/255,0f/255);

	public void SetData(DailyKingdomQuestProxy.RewardState state)
	{
		// Every effect is reset before the state is applied, so switching states leaves none of
		// the old effects showing.
		effectS.gameObject.SetActive(false);
		effectM.gameObject.SetActive(false);
		effectL.gameObject.SetActive(false);

		if (state == DailyKingdomQuestProxy.RewardState.UNFINISH)
		{
			sprRewardIcon.spriteName = GdsInfo.quest_stars_reward_icon;
			sprRewardIcon.gameObject.SetActive(true);
			sprBackRing.gameObject.SetActive(false);
		}
		else if (state == DailyKingdomQuestProxy.RewardState.FINISH)
		{
			// In the FINISH state, an effect shows only when its GameObject name equals the reward
			// icon name, and the icon itself is hidden.
			effectS.gameObject.SetActive(GdsInfo.quest_stars_reward_icon == effectS.gameObject.name);
			effectM.gameObject.SetActive(GdsInfo.quest_stars_reward_icon == effectM.gameObject.name);
			effectL.gameObject.SetActive(GdsInfo.quest_stars_reward_icon == effectL.gameObject.name);
			sprRewardIcon.gameObject.SetActive(false);
			sprBackRing.gameObject.SetActive(true);
			sprBackRing.color = Finish_Ring_Color;
		}
		else if (state == DailyKingdomQuestProxy.RewardState.COLLECTED)
		{
			// Collected rewards switch to the icon name with "_empty" added, shown over the
			// collected ring color.
			sprRewardIcon.spriteName = GdsInfo.quest_stars_reward_icon + "_empty";
			sprRewardIcon.gameObject.SetActive(true);
			sprBackRing.gameObject.SetActive(true);
			sprBackRing.color = Collected_Ring_Color;
		}

		sprRewardIcon.MakePixelPerfect();
	}

	public void OnClickReward(GameObject go)
	{
		// The "kingdom" type tells the collect dialog that this reward is a daily kingdom quest
		// star reward.
		var param = new System.Collections.Generic. Dictionary<string,string>();
		param.Add("reward",GdsInfo.quest_stars_name);
		param.Add("type","kingdom");
		App.GUIMgr.OpenDialog(GUIDialogId.DailyActivityCollect, param);
	}

}
