/*
 * Renders one quest row, colored by completion with the doneColor or undoneColor arrays.
 */
using System;
using UnityEngine;

/// <summary>
/// QuestItem is to show one quest in the QuestView
/// </summary>
public class QuestItem : MonoBehaviour 
{
	public UILabel qName;
	public UILabel progress;
	public GameObject completeFlag;
	public SymmetrySprite highlight;
		
	public UISprite bg;
	
	/// <summary>
	/// Index 0 colors the background, 1 the name, and 2 the progress text (doneColor only).
	/// </summary>
	public Color[] doneColor;
	public Color[] undoneColor;
	
	private Quest mVO;	
	
	public Quest vo{
		get{return mVO;}
	}
	
	public void SetData(Quest vo)
	{
		mVO = vo;
		qName.text = QuestHelper.GetQuestName(vo.questGDS);
		completeFlag.SetActive(mVO.isCompleted);
		highlight.gameObject.SetActive(false);

		bg.color = mVO.isCompleted ? doneColor[0] : undoneColor[0];
		qName.color = mVO.isCompleted ? doneColor[1] : undoneColor[1];

		if(mVO.isCompleted)
		{
			progress.text = mVO.progress;
			progress.color = doneColor[2];
		}else{
			// An unfinished 'cur/total' progress gets separate color tags for each part. Any other
			// format leaves the label's earlier text.
			string[] parts = mVO.progress.Split('/');
			if(parts.Length == 2)
			{
				string cur = "[c4b596]" + parts[0] + "[-]";
				string tail = "[f0c067]"+"/" + parts[1] + "[-]";
				progress.text = cur + tail;
			}
			progress.color = Color.white;
		}
	}
	
	/// <summary>
	/// Shows the highlight; SetData hides it again.
	/// </summary>
	public void Change2Selected()
	{
		highlight.gameObject.SetActive(true);
	}
}
