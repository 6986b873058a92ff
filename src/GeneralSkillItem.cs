/*
 * Draws one general skill row. SetData uses the general's evolve count to decide whether the skill
 * slot is unlocked, then fills the name, level, coloured localized description and upgrade cost.
 * It positions the bottom widgets and records the row height that GetHeight returns to the list.
 * skillIndex must be set before SetData, since it selects the unlock level. OnLevelUpClick checks
 * silver, skill points and the general's level, sets cannotLevelupMsg, passes the row to
 * levelUpHdl and clears the message when the handler returns. Both effect objects restart by being
 * toggled off and on, and are hidden when the row is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeneralSkillItem : MonoBehaviour 
{
    public UISprite sprSkill;
    public UISprite sprSkillInvalid;
    public UILabel lblSkillName;
    public UILabel lblSkillDesc1;
    public UILabel lblSkillReachLevel;
    public UILabel lblSkillLevel;
    public UIButton btnLevelup;
    public UILabel lblCost;
    public UILabel lblLevlMax;
    public UILabel lblPoint;
    public UILabel lblPointPrefix;

    public System.Action<GeneralSkillItem> levelUpHdl;

    public Color validColor1;
    public Color skillBuffValueColor;

    public GameObject levelUpEffectTemplate;
    public GameObject unlockEffectTemplate;
    public GUIAnchor bgAnchor;//技能背景框
    public GameObject skillPointGroup;

    /// <summary>
    /// Row height computed by SetData; it stays zero until SetData has run.
    /// </summary>
    private float mheght;

    /// <summary>
    /// Slot position of this row, matched against skill_position to find the unlock level.
    /// </summary>
    public int skillIndex;

    public Color _skillDescColor = Color.black;

    /// <summary>
    /// Lowest local y the description may end at before the bottom widgets start; a shorter
    /// description is padded down to it.
    /// </summary>
    public float bottomItemStartY = -138f;
    public float bottomGap = 5f;

    /// <summary>
    /// Set by OnLevelUpClick just before levelUpHdl runs and reset to null after it returns, so the
    /// handler must read it during the call; null means the upgrade may proceed.
    /// </summary>
    public string cannotLevelupMsg;

    void SetSkillDesc(UILabel label, SkillFinalInfo info, bool skillAvailable)
    {
        // Start from v0.3.3, some skill description (melee, ranage and magic troops skill) uses "buff" instead of "effect" to perform an skill.
        // Therefore, these skills would be stored in info.buffInfoList (fetched from skillProxy.GetFinalSkillInfo()).
        // Check effects first, then buffs:
        if (info.effectInfoList != null)
        {
            // Each effect fills the placeholders skill_value, skill_value2, skill_value3 and so
            // on; a percent value is scaled by 100 and printed with two decimals, e.g. 0.15
            // becomes "15.00".
            int effectCount = info.effectInfoList.Count;
            var tuples = new Tupple<string, string, Color>[effectCount];
            for (int i = 0; i < effectCount; i++)
            {
                var multiplyer = info.effectInfoList[i].valueType == SkillFinalInfoDef.ValueType.PERCENT ? 100 : 1;
                tuples[i] = new Tupple<string, string, Color>(
                        "skill_value" + (i == 0 ? string.Empty : (i + 1).ToString()),
                        string.Format("{0:F}", info.effectInfoList[i].value * multiplyer),
                        skillAvailable ? skillBuffValueColor : Color.gray);
            }
            // Both the text and the values turn gray while the skill slot is still locked.
            label.text = Utils.DI18N_NGUIStringWithColors("general_skill." + info.skillName.ToLower() + ".desc",
                skillAvailable ? _skillDescColor : Color.gray, tuples);
        }
        else if (info.buffInfoList != null)
        {
            // Buff values are always treated as fractions, so a buffValue of 0.2 fills buff_value
            // as "20.00".
            var buffSkillCount = info.buffInfoList.Count;
            var tuples = new Tupple<string, string, Color>[buffSkillCount];
            for (int idx = 0; idx < buffSkillCount; idx++)
            {
                tuples[idx] = new Tupple<string, string, Color>("buff_value" + (idx == 0 ? string.Empty : (idx + 1).ToString()),
                    string.Format("{0:F}", info.buffInfoList[idx].buffValue * 100), skillAvailable ? skillBuffValueColor : Color.gray);
            }
            label.text = Utils.DI18N_NGUIStringWithColors("general_skill." + info.skillName.ToLower() + ".desc",
                skillAvailable ? _skillDescColor : Color.gray, tuples);
        }
    }

    SkillFinalInfo _skill;
    proto_structs.General _general;
    public void SetData(SkillFinalInfo skill, GeneralProxy.GeneralFinalInfo generalInfo, proto_structs.General general)
    {
        _skill = skill;
        _general = general;
        sprSkill.spriteName = sprSkillInvalid.spriteName = skill.skillIcon;

        lblSkillName.text = DI18n.T("general_skill." + skill.skillName + ".name");
        lblSkillLevel.text = "Lv " + skill.level;
        // The unlock level comes from the general's skill entry whose skill_position equals
        // skillIndex.
        int unlockLevel = generalInfo.skills.Find(skl => skl.skill_position == skillIndex).skill_unlock_level;
        // A slot counts as unlocked once evolveTimes reaches that level, e.g. evolveTimes 2
        // unlocks a slot with unlock level 2 but not one with level 3.
        bool available = general.evolveTimes >= unlockLevel;
        lblSkillReachLevel.gameObject.SetActive(!available);
        lblSkillLevel.gameObject.SetActive(available);
        // Cleared first, so a skill with neither effects nor buffs shows no text rather than the
        // previous skill's description.
        lblSkillDesc1.text = string.Empty;
        SetSkillDesc(lblSkillDesc1, skill, available);

        if (!available)
        {
            var ph = new Dictionary<string, object>();
            ph.Add("skill_unlock_level", unlockLevel);
            lblSkillReachLevel.GetComponent<UILabel>().text = DI18n.T("dialog.general.skill.unlockcondition", ph);
            lblSkillName.color = Color.gray;
        }
        else
        {
            lblSkillName.color = validColor1;
        }

        sprSkill.gameObject.SetActive(available);
        sprSkillInvalid.gameObject.SetActive(!available);

        // Level 100 is treated as the cap; at or above it, the upgrade button, skill point group
        // and point labels hide and the max label shows.
        bool isLevelMax = skill.level >= 100;
        btnLevelup.GetComponent<Transform>().parent.gameObject.SetActive(available && (!isLevelMax));
        skillPointGroup.SetActive(available && (!isLevelMax));

        if (lblCost.enabled)
        {
            lblCost.text = string.Format("{0}", NumberFormatter.CommaNumber(skill.silverCost));
        }
        lblLevlMax.gameObject.SetActive(isLevelMax);
        lblPointPrefix.gameObject.SetActive(available && !isLevelMax);
        lblPoint.gameObject.SetActive(available && !isLevelMax);

        var genernalPh = new Dictionary<string, object>();
        genernalPh.Add("general_skill_need", skill.skillPointCost.ToString());
        lblPointPrefix.text = DI18n.T("dialog.general_skill_levelup_need", genernalPh);
        lblPoint.text = string.Empty;

        // y is the bottom edge of the description: its local y minus its height.
        var y = lblSkillDesc1.transform.localPosition.y;
        y -= lblSkillDesc1.height;
        // E.g. a description at y -40 with height 60 ends at -100, above -138, so y snaps to -138;
        // with height 150 it ends at -190 and stays there, making the row taller.
        if (y >= bottomItemStartY)
        {
            //技能开放时间、升级需求的开始位置
            y = bottomItemStartY;
        }
      
        // The background is stretched down to y, then the gap and, for a locked or upgradable
        // skill, one label height are added; the -138 case above gives 138 + 5 + label height.
        mheght = Mathf.Abs(y);
        bgAnchor.Height = mheght;
        bgAnchor.SetDirty();//技能描述太长会超出背景框 
        mheght += bottomGap;//床架bg到skill item的间隙

        var labelHeicht = lblSkillReachLevel.height;
        if (!available)
        {
            lblSkillReachLevel.transform.SetLocalY(y-bottomGap);
            mheght += labelHeicht;
        }


        // A locked skill cannot also be upgradable, so at most one label height is added; both
        // cases use lblSkillReachLevel's height.
        if (available && (!isLevelMax))
        {
            skillPointGroup.transform.SetLocalY(y - bottomGap);
            mheght += labelHeicht;
        }


    }

    public void OnLevelUpClick()
    {
        if (levelUpHdl != null)
        {
            // Compares the player's silver with this level's cost, and the current skill points
            // with the point cost of the next level as read from the skill table.
            bool silverNotEnough = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.SILVER) < (ulong)(long)_skill.silverCost;
            bool skillPointNotEnoguh = App.ProxyMgr.PlayerProxy.GetCurrentSkillPoint(GameUtils.GetSkillPointPoolCapacity()) < App.GDSMgr.Getgeneral_skill(_skill.id, _skill.level + 1).skill_point_cost;
            // A skill cannot be raised past the general's own level; this check takes priority
            // over both cost messages.
            bool skillLevelReachLimit = _skill.level >= _general.level;
            if (skillLevelReachLimit)
            {
                cannotLevelupMsg = DI18n.T("popup.generalskill.level.toohigh");
            }
            else
            {
                if (skillPointNotEnoguh)
                {
                    if (silverNotEnough)
                    {
                        cannotLevelupMsg = DI18n.T("popup.generalskill.silver.notenough");
                    }
                    else
                    {
                        // With enough silver but too few skill points, a purchase of more skill
                        // points is requested and the click ends without calling levelUpHdl.
                        App.ProxyMgr.PlayerProxy.RequestSkillBuyTimes();

                        return;
                    }
                }
                else
                {
                    if (silverNotEnough)
                    {
                        cannotLevelupMsg = DI18n.T("popup.generalskill.silver.notenough");
                    }
                    else
                    {
                        // Reached only when every check passes: the message stays null and the
                        // level-up effect plays before the handler runs.
                        cannotLevelupMsg = null;
                        PlayLevelUpEffect();
                    }
                }
            }
            levelUpHdl(this);
        }
        cannotLevelupMsg = null;
    }

    void PlayLevelUpEffect()
    {
        App.SoundMgr.Play("se_other_skillup", null);
        // Turning the effect off and on restarts it, even if it is still playing from a previous
        // click.
        levelUpEffectTemplate.SetActive(false);
        levelUpEffectTemplate.SetActive(true);
    }

    void PlayUnlockEffectImp()
    {
        unlockEffectTemplate.SetActive(false);
        unlockEffectTemplate.SetActive(true);
    }

    IEnumerator PlayUnlockEffectCo()
    {
		PlayUnlockEffectImp();
		yield break;
    }

	public void PlayUnlockEffect()
	{
		// The unlock effect starts 0.2 seconds later, through a DelayTask that wraps the
		// coroutine.
		App.TaskMgr.Exec(new DelayTask( PlayUnlockEffectCo(), 0.2f));
	}

    void OnDisable()
    {
        // Hides both effects so they do not resume when the row is shown again.
        levelUpEffectTemplate.SetActive(false);
        unlockEffectTemplate.SetActive(false);
    }

    public float GetHeight()
    {
        return mheght;
    }
}
