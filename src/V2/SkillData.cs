/*
 * One skill's timing, range, facing need and target kind, plus the EffectData entries whose imp
 * values Effect.Create maps to effect classes.
 */
using System.Collections.Generic;

namespace V2 {
public class SkillData {
//--------------------
// SkillData的链表数据
//-------------------
	public TargetType targetType;
	public float castTime;
	public float performTime;
	public float recoverTimePercent;
	public float cooldownTime;
	public bool isNeedFace; //! 是否需要面向
	public float range;

	public List<EffectData> effectDataList = new List<EffectData>();

//---------
// SkillData的枚举
//----------
	public enum TargetType {
		GLOBAL, 		// 全局面（范围瞬时魔法贴图，光环）
		SINGLE_UNIT,	// 单个士兵
		MUTIPLE_UNIT,	// 多个士兵
		SINGLE_SQUAD,	// 单支部队
		MUTIPLE_SQUAD,	// 多支部队
		SPACE,			// 全图的位置（大范围瞬时魔法）
	}
}

}
