/*
 * Chrome panel showing the quest passed to SetQuestLookData, with claim and guide buttons and a
 * camp-specific NPC icon. InitMenu sets up its slide-in and slide-out animations.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// QuestMenu is to show quest info in ChromeMenu
/// </summary>
public class QuestMenu : ChromeIconsMenu
{
	public UILabel qName;
	public UILabel progress;
	public UISprite sprNpcIcon;
	public UIButton btnClaim;
	public UIButton btnGuide;
	public GameObject showQuestLookObj;
	public GameObject showQuestInfoBtn;
	public Color doneColor;
	public int effectOffset = 20;
	
	public override void InitMenu(Chrome chrome)
	{
		base.InitMenu(chrome);
		
		GUIAnchor anchor = GetComponent<GUIAnchor>();
		float width = anchor.width;
		float y = anchor.Position.y;
		
		// Slides between x 0 and one panel width plus effectOffset off the left edge, keeping the
		// anchor's y.
		openingAnim = new GUIAnchorSlideAnimation(
									Utils.GetLayoutFromGUIView(this),new Vector2(-width - effectOffset, y),
									new Vector2(0,y),
									openDuration);
		
		closingAnim = new GUIAnchorSlideAnimation(
									Utils.GetLayoutFromGUIView(this),new Vector2(0,y),
									new Vector2(-width - effectOffset, y),
									closeDuration);
		
		sprNpcIcon.spriteName = "npc_quest_" + (int)App.ProxyMgr.PlayerProxy.player.campType;
	}
	
	/// <summary>
	/// Returns at once when not opened, so base Close runs only for an open menu.
	/// </summary>
	public override IEnumerator Close()
	{
		if(!_opened)
		{
			// already close
			yield break;
		}
		
		yield return base.Close();
	}
	
	public void SetQuestLookData(Quest q)
	{
		if(q == null)
		{
			qName.text = string.Empty;
			btnClaim.gameObject.SetActive(false);
			btnGuide.gameObject.SetActive(false);
			progress.text = string.Empty;
		}else{
			qName.text = QuestHelper.GetQuestName(q.questGDS);
			
			btnClaim.gameObject.SetActive(q.isCompleted);
			// Guide only appears for unfinished quests whose data sets is_guide to 1.
			btnGuide.gameObject.SetActive(!q.isCompleted && q.questGDS.is_guide == 1);
			string[] parts = q.progress.Split('/');
			if(parts.Length == 2)
			{
				progress.color = Color.white;
				// Both halves must be integer text, since Convert.ToInt32 throws otherwise. When
				// cur reaches total, the plain text is shown in doneColor.
				int cur = Convert.ToInt32(parts[0]);
				int total = Convert.ToInt32(parts[1]);
				if(cur < total)
				{
					string part1 = "[c4b596]" + parts[0] + "[-]";
					string part2 = "[f0c067]"+"/" + parts[1] + "[-]";
					progress.text = part1 + part2;
				}else{
					progress.text = q.progress;
					progress.color = doneColor;
				}
			}
		}
	}
}
