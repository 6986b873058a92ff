/*
 * Shows the battle clock, both sides' names and bar colours, and each side's total HP bar, all
 * read from a BattleUIProxy. Init sets the fixed parts once and then calls SetData. SetData can be
 * called again to refresh the time and HP.
 */
using UnityEngine;
using System;

public class BattleStatusUI : MonoBehaviour {

	public UILabel lblTime;
	public UILabel lblTimeRemain;
	
	public UILabel lblAttackerName;
	public UILabel lblDefenderName;
	public UIProgressBar pbAttackerTotalHp;
	public UIProgressBar pbDefenderTotalHp;
	public UISprite sprAttackerBar;
	public UISprite sprDefenderBar;
	
	public void Init(BattleUIProxy vo)
	{
		lblTime.text = DI18n.T("common.battle-time-remain");
		lblTimeRemain.text = FormatBattleTime(vo.battleSecondLeft);
		
		lblAttackerName.text = "tricky";
		lblAttackerName.text = vo.attackerName;
		lblDefenderName.text = "tricky";
		lblDefenderName.text = vo.defenderName;
		
		sprAttackerBar.color = vo.colorAttacker;
		sprDefenderBar.color = vo.colorDefender;
		
		SetData(vo);
	}
	
	public void SetData(BattleUIProxy vo)
	{
		lblTimeRemain.text = FormatBattleTime(vo.battleSecondLeft);
		
		// Each HP bar is current over max: 300 of 1200 gives 0.25. The double result is narrowed
		// to float for the progress bar.
		pbAttackerTotalHp.value = (float)(vo.attackerTroopsCurHP / vo.attackerTroopsMaxHP);
		pbDefenderTotalHp.value = (float)(vo.defenderTroopsCurHP / vo.defenderTroopsMaxHP);
	}
	
	/// <summary>
	/// Builds two-digit fields and adds hours and minutes only when they are nonzero: 3725 seconds
	/// gives "01:02:05" and 65 gives "01:05".
	/// </summary>
	private string FormatBattleTime(int second)
	{
		var t = TimeSpan.FromSeconds(second);
		var str = string.Empty;
		if (t.Hours > 0)
		{
			str += string.Format ("{0:D2}", t.Hours) + ":";
		}
		if (t.Minutes > 0)
		{
			str += string.Format ("{0:D2}", t.Minutes) + ":";
		}
		str += string.Format ("{0:D2}", t.Seconds);
		return str;
	}
}
