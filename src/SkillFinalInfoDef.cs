/// <summary>
/// Codes of a resolved skill effect (SkillEffectFinalInfo); SkillGDSProxy casts the
/// general_skill_effect columns to these.
/// </summary>
public static class SkillFinalInfoDef
{
	// basic_effect_id
	public enum EffectCode
	{
		INCREATE_ATK,
		INCREATE_DEF,
		INCREATE_HP,
		INCREATE_ATK_SPEED,
		INCREATE_MOVE_SPEED,
		INCREATE_ATK_RANGE,
	}

	// target_type
	public enum TargetType
	{
	}

	// target_id
	public enum TroopTypeFilter
	{
	}

	// triggered_logic
	public enum TriggerStage
	{
	}

	// value_type
	public enum ValueType
	{
		PERCENT,
	}

	// triggercondition; ALL applies whatever the march does
	public enum TriggerCondition
	{
		ALL,
		PVE_ATTACK,
		CITY_PVP_ATTACK,
		RESOURCE_PVP,
	}
}
