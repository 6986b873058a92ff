/*
 * Fills one row of the daily activity list from a quest table entry. It shows the localized name
 * and description, colored progress text taken from DailyActivityData, and the score hint. The
 * guide button appears only for guideable quests that are not yet finished.
 */
using UnityEngine;
using GDSKit;
using System.Collections.Generic;

public class DailyActivityItem : MonoBehaviour
{
	public UILabel		lblName;
	public UILabel		lblProgress;
	public LoadTexture	icon;	

	public UILabel		lblDescription;
	public UILabel		lblScoreTips1;
	public UIButton		btnGoto;
	public UILabel		lblButtonText;

	public dailyactivity_quest	mQuestInfo;

	private Color NormalBack_Color = new Color(59.0f / 255, 45.0f / 255, 33.0f / 255);
	private Color SelectBack_Color = new Color(109.0f / 255, 66.0f / 255, 31.0f / 255);
	private Color CompleteBack_Color = new Color(59.0f / 255, 89.0f / 255, 35.0f / 255);

	public void SetData(dailyactivity_quest questInfo)
	{
		lblButtonText.text = DI18n.T("button.guide");
        mQuestInfo = questInfo;
		lblName.text = DI18n.T("dailyactivity." + questInfo.dailyactivity_name + ".name");
		int progress = DailyActivityData.GetInstance().GetQuestProgress(questInfo.dailyactivity_name);
		int progressMax = DailyActivityData.GetInstance().GetQuestProgressMax(questInfo.dailyactivity_name);
		icon.spriteName = questInfo.dailyactivity_icon;
		lblName.text = DI18n.T("dailyactivity." + questInfo.dailyactivity_name + ".name");
		lblDescription.text = DI18n.T("dailyactivity." + questInfo.dailyactivity_name + ".desc");

		// A quest missing from the proxy reads as 0/0, which counts as finished: the progress
		// shows in green and the guide button is hidden.
		bool finished = progress >= progressMax;

		if (progress < progressMax)
		{
			// The bracketed hex codes are inline color markup, and [-] ends each color run.
			// Unfinished progress such as 3/5 shows the current count and the "/5" part in two
			// colors.
			var progressStr = "[c4b596]" + progress.ToString() + "[-]";
			var progressmaxStr = "[f0c067]" + "/" + progressMax.ToString() + "[-]";

			lblProgress.text = progressStr + progressmaxStr;
		}
		else
		{
			string progressStr = string.Format("[15d740]{0}/{1}[-]", progress, progressMax);
			lblProgress.text = progressStr;
		}

		lblScoreTips1.text = DI18n.T("dailyactivity.rewarddes", new Dictionary<string, object>{ {"activity_score", questInfo.dailyactivity_score} });
		// The guide button needs a nonzero dailyactivity_guideable value and unfinished progress.
		btnGoto.gameObject.SetActive(questInfo.dailyactivity_guideable != 0 && !finished);
	}
}
