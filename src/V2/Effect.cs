/*
 * Describes effects as EffectData and maps them to classes: Effect.Create picks the subclass from
 * imp, and the base Enter and Exit throw, so every created effect must override both.
 */
using System;

namespace V2 {
/**
* 效果类型
*/
public class EffectData {
	public EffectImp imp;
	public object[] datas;

	public enum EffectImp {
		INSTANT_DAMAGE,
		CREATE_MISSLE,
	}
}

/**
* 技能效果基类
*/
public class Effect : IEffect {
	public EffectData ed;
	public object param; // Enter时调用者传递的方法参数
	public object paramArr; // Enter时调用者传递的方法参数列表

	// static constructor
	public static Effect Create(EffectData ed) {
		// An imp value with no case here throws NotImplementedException.
		switch(ed.imp){
			case EffectData.EffectImp.INSTANT_DAMAGE:
				return new InstantDamage(ed);

			case EffectData.EffectImp.CREATE_MISSLE:
				return new CreateMissle(ed);

			default:
				throw new NotImplementedException();
		}
	}


	

	public virtual void Enter(IEffectTarget target) {
		throw new NotImplementedException();
	}
	public virtual void Exit(IEffectTarget target) {
		throw new NotImplementedException();
	}
}
}
