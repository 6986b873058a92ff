/*
 * Effect that fires a missile from the target unit toward the unit held in param and hands the
 * missile to the context.
 */
using System;

using UnityEngine;

namespace V2 {
/**
* 效果类型:“释放精灵”
* 效果参数链: EffectData.datas: MissleBaseData
*/
public class CreateMissle : Effect {
	// constructor
	public CreateMissle(EffectData ed) {
		this.ed = ed;
	}

	// override
	public override void Enter(IEffectTarget target) {
		MissleBaseData mBaseData = (ed.datas[0] as MissleBaseData);
		Missle m = new Missle(mBaseData);

		// Only a BaseUnit target is handled; for a WallUnit releaser the missile starts from the
		// AI's LockedRangeSiegePoint when one is set, else from the releaser's position. Any other
		// combination throws NotImplementedException.
		if (target is BaseUnit) {
			BaseUnit releaser = target as BaseUnit; // Archer
			BaseUnit attacker = param as BaseUnit;	// Enemy

			Utils.AssertNotNull(releaser);
			Utils.AssertNotNull(attacker);

			if (releaser is TroopUnit) {
				m.Init(target, releaser.position, attacker.position, 30f);
			} else if (releaser is WallUnit) {

				if (attacker is TroopUnit) {
					var ai = (attacker as TroopUnit).AI as TroopUnitAI;
					var firingTarget = ai.LockedRangeSiegePoint != null ? ai.LockedRangeSiegePoint : releaser.position;

					m.Init(target, firingTarget, attacker.position, UnityEngine.Random.Range(135f, 160f));
				} else throw new NotImplementedException();
			} else throw new NotImplementedException();

			// AddMissle attaches the context's hooks and calls Loose, so the missile is live once
			// this returns.
			attacker.CtxRef.AddMissle(m);

		} else throw new NotImplementedException();
		
		Exit(target);
	}
	public override void Exit(IEffectTarget target) {

	}
}
}
