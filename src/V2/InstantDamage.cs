/*
 * Effect that only calls IncDamageCount on the target unit, then exits at once.
 */
namespace V2 {
/**
* 效果类型:"直接伤血"
* 效果参数链:无。
*/
public class InstantDamage : Effect {

	// constructor
	public InstantDamage(EffectData ed) {
		this.ed = ed;
	}

	// override
	public override void Enter(IEffectTarget target) {
		BaseUnit bu = target as BaseUnit;
		
		bu.IncDamageCount();

		Exit(target);
	}
	public override void Exit(IEffectTarget target) {

	}
}
}
