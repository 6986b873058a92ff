/*
 * Shows a general's level, an experience bar toward the next level and the player's shared
 * experience pool, with a level-up button whose clicks are forwarded to lvlUpHdl. SetData
 * refreshes the labels, bar and button in one pass. When asked to animate, it first starts
 * SetDataCo with the general stored from the previous call, then overwrites that field. The
 * coroutine then replays the bar filling level by level from the old state to the new one, with
 * ExpUpInOneLevel and LevelUpOnce as its steps.
 */
using UnityEngine;
using System.Collections;
using proto_structs;

public class GeneralLevelUpItem : MonoBehaviour {

	public UILabel lblCurrentLevel;
	public UILabel lblExp;
	public UIProgressBar pbExp;

	public UILabel lblExpInPool;
	public UILabel lblExpInPoolNumber;
	public UILabel lblBtnLevelUp;
	public UIButton btnLevelUp;

	public GameObject objLevelUp;
	public UILabel lblCanNotLevelUp;

	public System.Action lvlUpHdl;

	General _general;
	/// <summary>
	/// Seconds each bar tween lasts, and the pause after each level gained.
	/// </summary>
	float expGrowDur = 0.2f;
	float expGrowInterval = 0.2f;

	public void Start()
	{
		lblBtnLevelUp.text = DI18n.T("button.level_up");
		lblCanNotLevelUp.text = DI18n.T("common.max_level");
		lblExpInPool.text = DI18n.T ("common.own_general_exp") + ":";
	}

	public void SetData (General general, int maxLevel, bool animationing, bool lvlUp)
	{

		if (animationing) 
		{
			// _general still holds the previously shown general here, because the assignment below
			// comes after this call.
			App.TaskMgr.Exec(SetDataCo(maxLevel, _general, general));
		}
		_general = general;

		lblCurrentLevel.text = general.level.ToString();

		lblCurrentLevel.GetComponent<GUIAnchor>().SetDirty();

		if (general.level < maxLevel)
		{
			int nextLevelExp = GDSKit.general_level.GetInstance(general.level + 1).general_exp;
			lblExp.text = UILabel.FormateNumberText(general.curexp.ToString(), UILabel.NumShowType.Full) + " / " + UILabel.FormateNumberText(nextLevelExp.ToString(), UILabel.NumShowType.Full);
			// Fraction of the next level reached, for example 300 of 1200 exp gives 0.25.
			pbExp.value = (float)general.curexp/nextLevelExp;

			objLevelUp.SetActive(true);
			lblCanNotLevelUp.gameObject.SetActive(false);
		}
		else
		{
			objLevelUp.SetActive(false);
			lblCanNotLevelUp.gameObject.SetActive(true);
		}

		lblExpInPoolNumber.text = App.ProxyMgr.PlayerProxy.player.shareExp.ToString();
		GetComponent<GUIAnchor>().SetDirty ();

		// The button is greyed out while the shared pool is empty and hidden entirely once
		// maxLevel is reached.
		btnLevelUp.isEnabled = App.ProxyMgr.PlayerProxy.player.shareExp > 0;
		btnLevelUp.gameObject.SetActive(general.level < maxLevel);
	}

	/// <summary>
	/// Example: old level 3 at 0.5 and new level 5 at 0.2 gives level 3 filling 0.5 to 1, level 4
	/// filling 0 to 1, each followed by a level-up and a wait, then level 5 filling 0 to 0.2.
	/// Levels at or above maxLevel skip the fill.
	/// </summary>
	IEnumerator SetDataCo(int maxLevel, General oldGeneral, General newGeneral)
	{
		int curGeneralLvl = oldGeneral.level;
		while (curGeneralLvl <= newGeneral.level)
		{
			if (curGeneralLvl < maxLevel)
			{
                int curLvlExp = GDSKit.general_level.GetInstance(curGeneralLvl + 1).general_exp;

                float maxExp = newGeneral.level > curGeneralLvl 
					? 1f 
						: (float)newGeneral.curexp / curLvlExp;

				float minExp = curGeneralLvl > oldGeneral.level 
					? 0f 
						: (float)oldGeneral.curexp / curLvlExp;

				yield return ExpUpInOneLevel(minExp, maxExp);
			}

			if (curGeneralLvl < newGeneral.level)
			{
				yield return LevelUpOnce();
				yield return Task.Wait(expGrowInterval);
			}

			curGeneralLvl++;
		}
	}
	
	IEnumerator ExpUpInOneLevel(float oldVal, float newVal)
	{
		if (App.SoundMgr != null)
		{
		}
		yield return new FloatPropertyUpdateAnimation(pbExp, oldVal, newVal, "value", expGrowDur).DoAnimation();
	}
	
	IEnumerator LevelUpOnce()
	{
		if (App.SoundMgr != null )
		{
		}
		yield break;
	}
	
	public void OnLevelUpClick()
	{
		if (lvlUpHdl != null)
		{
			this.lvlUpHdl();
		}
	}
}
