/*
 * Shows one daily activity score reward in one of three states. The state is supplied by the
 * caller, who can get it from DailyActivityData.GetRewardState. Clicking the reward opens the
 * collect dialog with the reward name and the type "active".
 */
using UnityEngine;
using GDSKit;
using System.Collections.Generic;

public class DailyActivityRewardItem : MonoBehaviour
{
	public dailyactivity_reward GdsInfo { get; set; }

	public UILabel		lblScore;
	public UISprite		sprRewardIcon;
	public UISprite 	sprBackRing;
	public GameObject	effectS;
	public GameObject	effectM;
	public GameObject	effectL;

	private static Color Nomal_Text_Color = new Color(250.0f / 255f,187.0f / 255f,48.0f / 255f);
	private static Color CanCollect_Text_Color = new Color(250.0f / 255f,187.0f / 255f,48.0f / 255f);
	private static Color Finish_Ring_Color = new Color(250.0f / 255f,187.0f / 255f,48.0f / 255f);
	private static Color Collected_Ring_Color = new Color(250.0f / 255f,187.0f / 255f,48.0f / 255f);

	public void SetData(DailyActivityData.RewardState state,bool largeFlag)
	{
		// All effects are turned off first, so an effect left from a previous state never stays
		// visible.
		effectS.gameObject.SetActive(false);
		effectM.gameObject.SetActive(false);
		effectL.gameObject.SetActive(false);

		if (state == DailyActivityData.RewardState.UNFINISH)
		{
			lblScore.color = Nomal_Text_Color;
			sprRewardIcon.spriteName = GdsInfo.dailyactivity_reward_icon;
			sprRewardIcon.gameObject.SetActive(true);
			sprBackRing.gameObject.SetActive(false);
		}
		else if (state == DailyActivityData.RewardState.FINISH)
		{
			lblScore.color = CanCollect_Text_Color;
			// In the FINISH state, the one effect whose GameObject name equals the reward icon
			// name is shown in place of the icon. If no name matches, no effect appears.
			effectS.gameObject.SetActive(GdsInfo.dailyactivity_reward_icon == effectS.gameObject.name);
			effectM.gameObject.SetActive(GdsInfo.dailyactivity_reward_icon == effectM.gameObject.name);
			effectL.gameObject.SetActive(GdsInfo.dailyactivity_reward_icon == effectL.gameObject.name);
			sprRewardIcon.gameObject.SetActive(false);
			sprBackRing.gameObject.SetActive(true);
			sprBackRing.color = Finish_Ring_Color;
		}
		else if (state == DailyActivityData.RewardState.COLLECTED)
		{
			lblScore.color = Nomal_Text_Color;
			// Collected rewards use the icon name with "_empty" added, so a sprite of that name
			// has to exist.
			sprRewardIcon.spriteName = GdsInfo.dailyactivity_reward_icon + "_empty";
			sprRewardIcon.gameObject.SetActive(true);
			sprBackRing.gameObject.SetActive(true);
			sprBackRing.color = Collected_Ring_Color;
		}

		// Resizes the sprite to the native size of whichever icon was just set.
		sprRewardIcon.MakePixelPerfect();
	}

	public void OnClickReward(GameObject go)
	{
		Dictionary<string,string> param = new Dictionary<string, string>();
		param.Add("reward",GdsInfo.dailyactivity_reward_name);
		param.Add("type","active");
		App.GUIMgr.OpenDialog(GUIDialogId.DailyActivityCollect, param);
	}

}
