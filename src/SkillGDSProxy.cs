/*
 * Builds SkillFinalInfo for a skill id and level from the general_skill row plus its effect or
 * buff rows, and memoizes results in a cache keyed by id and level. GetSkillFinalInfo is the entry
 * point, and the cache is cleared when the proxy is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkillGDSProxy : Proxy
{

	/// <summary>
	/// Used both as the cache's capacity argument and as the highest level for which a next-level
	/// row is read.
	/// </summary>
	private static readonly int MAX_SKILLINFO_SIZE = 100;
	private Utils.LatestifyCache<string, SkillFinalInfo> cache = new Utils.LatestifyCache<string, SkillFinalInfo>(MAX_SKILLINFO_SIZE);

	public SkillGDSProxy()
	{
	}

	public override void DoInit()
	{
	}

	public override void DoDestroy()
	{
		cache.Clear();
	}

	public SkillFinalInfo GetSkillFinalInfo(int skillId, int level)
	{
		// Levels below 1 are clamped, so skill 12 at level 0 or -3 shares the key 12-1 with level
		// 1.
		level = System.Math.Max(level, 1);
		var key = skillId + "-" + level;
		var si = cache.Fetch(key);
		// Fetch returning null is treated as a miss; the built info is then filled in under the
		// same key.
		if (si == null)
		{
			si = CreateSkillFinalInfo(skillId, level);
			cache.Fill(key, si);
		}
		return si;
	}

  private static readonly int TABLE_EFFECT = 1;
  private static readonly int TABLE_BUFF = 2;

	SkillFinalInfo CreateSkillFinalInfo(int skillId, int level)
	{
		var si = new SkillFinalInfo();
		var skill = GDSKit.general_skill.GetInstance(skillId, level);
		// The level+1 row supplies skillPointCost and silverCost; at level 100 or above it is not
		// read and both costs stay 0.
		var nexts = level < MAX_SKILLINFO_SIZE ?
			GDSKit.general_skill.GetInstance(skillId, level + 1) :
			null;

		si.id = skill.skill_id;
		si.level = skill.skill_level;
		si.skillName = skill.skill_name;
		si.skillIcon = skill.skill_icon;
		si.skillPointCost = nexts == null ? 0 : nexts.skill_point_cost;
		si.silverCost = nexts == null ? 0 : nexts.silver_cost;
		si.skillPower = skill.skill_power;

		// corresponding_table decides whether table_id holds effect or buff ids; only the matching
		// list is created, and any other value throws NotSupportedException.
		if (skill.corresponding_table == TABLE_EFFECT)
		{
			si.effectInfoList = new List<SkillEffectFinalInfo>();
			foreach (var id in skill.table_id)
			{
				var eff = GDSKit.general_skill_effect.GetInstance(id);
				var init = new SkillEffectFinalInfo();
				init.id = eff.skill_effect_id;
				// Raw table integers are cast straight into the SkillFinalInfoDef enums.
				init.effectCode = (SkillFinalInfoDef.EffectCode)eff.basic_effect_id;
				init.targetType = (SkillFinalInfoDef.TargetType)eff.target_type;
				init.typeFilter = (SkillFinalInfoDef.TroopTypeFilter)eff.target_id;
				init.triggerStage = (SkillFinalInfoDef.TriggerStage)eff.triggered_logic;
				init.valueType = (SkillFinalInfoDef.ValueType)eff.value_type;
				init.triggerCondition = (SkillFinalInfoDef.TriggerCondition)eff.triggercondition;
				init.value = eff.value;
				init.probablity = eff.triggered_probability;
				init.duration = eff.last_time;
				si.effectInfoList.Add(init);
			}
		}
		else if (skill.corresponding_table == TABLE_BUFF)
		{
			si.buffInfoList = new List<BuffFinalInfo>();
			foreach (var id in skill.table_id)
			{
				var buff = GDSKit.buff_table.GetInstance(id);
				var init = new BuffFinalInfo();
				init.id = buff.buff_id;
				init.buffType = buff.buff_type;
				init.buffValue = buff.buff_value;
				si.buffInfoList.Add(init);
			}
		}
		else
		{
			throw new System.NotSupportedException();
		}
        return si;
	}
}
