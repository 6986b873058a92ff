/*
 * Plain data holders for a skill's final values, with no behavior. SkillFinalInfo groups the
 * skill's identity, costs and power with a list of effect entries and a list of buff entries. Each
 * effect entry is classified by the SkillFinalInfoDef enums and carries its value, probability and
 * duration.
 */
using System.Collections.Generic;
using proto_structs;

public class SkillFinalInfo
{
	public int id;
	public int level;
	public string skillName;
	public string skillIcon;
	/// <summary>
	/// Neither list is created here; both stay null until they are assigned.
	/// </summary>
	public List<SkillEffectFinalInfo> effectInfoList;
	public List<BuffFinalInfo> buffInfoList;
	public int skillPointCost;
	public int silverCost;
	public int skillPower;
}

public class SkillEffectFinalInfo
{
	public int id;
	public SkillFinalInfoDef.EffectCode effectCode;
	public SkillFinalInfoDef.TargetType targetType;
	public SkillFinalInfoDef.TroopTypeFilter typeFilter;
	public SkillFinalInfoDef.TriggerStage triggerStage;
	public SkillFinalInfoDef.ValueType valueType;
	public SkillFinalInfoDef.TriggerCondition triggerCondition;
	public float value;
	public float probablity;
	public int duration;
}

public class BuffFinalInfo
{
	public int id;
	public string buffType;
	public float buffValue;
}
