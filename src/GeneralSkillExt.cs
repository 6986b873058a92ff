using proto_structs;

/// <summary>
/// A general's skills as its proto record holds them.
/// </summary>
public static class GeneralSkillExt
{
	/// <summary>
	/// Level of the general's skill at this position; a skill not yet raised is at level 1.
	/// </summary>
	public static int SkillLevel(this General ge, int pos)
	{
		foreach (GeneralSkillInfo s in ge.skillInfos)
		{
			if ((int)s.pos == pos)
			{
				return (int)s.level;
			}
		}
		return 1;
	}

	/// <summary>
	/// Sum (a fraction: 0.1 is +10%) of the percent effects of this code in the general's unlocked
	/// skills that apply always (ALL) or under the given condition.
	/// </summary>
	public static double GetSkillBoost(this General ge, SkillFinalInfoDef.EffectCode code, SkillFinalInfoDef.TriggerCondition condition)
	{
		GeneralProxy.GeneralFinalInfo info = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(ge.name);
		if (info == null || info.skills == null)
		{
			return 0d;
		}
		double boost = 0d;
		foreach (GDSKit.general_stats.composed_skill_information s in info.skills)
		{
			if (s.skill_unlock_level > ge.level)
			{
				continue;
			}
			SkillFinalInfo skill = info.GetSkillFinalInfo(s.skill_position, ge.SkillLevel(s.skill_position));
			if (skill == null || skill.effectInfoList == null)
			{
				continue;
			}
			foreach (SkillEffectFinalInfo e in skill.effectInfoList)
			{
				if (e.effectCode != code || e.valueType != SkillFinalInfoDef.ValueType.PERCENT)
				{
					continue;
				}
				if (e.triggerCondition == SkillFinalInfoDef.TriggerCondition.ALL || e.triggerCondition == condition)
				{
					boost += e.value;
				}
			}
		}
		return boost;
	}
}
