/*
 * Runs one skill for a performer: it applies the skill's effects to the target, then starts a
 * cooldown that callers count down with UpdateCooldown.
 */
using System;

namespace V2 
{
	public class Skill
	{
		public SkillData sd;
		
		private object performer;
		private float cooldownFactor;
		
		private float cooldownLeft;
		public float range;
		
		public Skill(SkillData sd, object performer, float cooldownFactor = 1f) {
			this.sd = sd;
			this.performer = performer;
			this.cooldownLeft = 0;
			this.cooldownFactor = cooldownFactor;
			this.range = sd.range;
		}
		
		public object Performer
		{
			get { return this.performer; }
		}

		public bool IsCoolingDown { get { return this.cooldownLeft > 0.0001f; } }

		public void UpdateCooldown(float dt) {
			this.cooldownLeft -= dt;
			this.cooldownLeft = Math.Max(0, this.cooldownLeft);	// incase of -0.3f and so on
		}

		public void Execute(TargetingData info) {
			Utils.Assert(info.IsValid, string.Empty);
			switch (info.tp)
			{
			case SkillData.TargetType.SINGLE_UNIT:
				foreach (EffectData eftData in this.sd.effectDataList) {
					Effect erm = Effect.Create(eftData);
					erm.param = this.Performer;
					erm.Enter(info.targetUnit);
				}
				break;
			default:
				throw new Exception();
			}
			// The cooldown starts after the effects are applied and is scaled by cooldownFactor,
			// so 0.5 with factor 2 gives 1.0. Only single-unit targets are handled; other types
			// throw before the cooldown is set.
			this.cooldownLeft = this.sd.cooldownTime * this.cooldownFactor;
		}
	}
	
}
