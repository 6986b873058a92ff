/*
 * Plays the spread hit effect where a missile strikes a wall, at the missile's aim position and
 * lifted by its current height.
 */
using UnityEngine;

namespace V2
{
	public class WallOnRangeHitAgent : WallHitEffectAgent
	{
		protected BattleView viewRef;

		public WallOnRangeHitAgent(BattleView viewRef) {
			this.viewRef = viewRef;
		}

		protected override bool IsInterestedSignal(string signalCode, object param1, object param2) {
			return "WallRangeHit" == signalCode;
		}

		protected override string ContainerName {
			get { return "WallRangeHit".ToString(); }
		}

		protected override string PrefabName {
			get { return "on_hit"; }
		}

		protected override string AnimationClipName {
			get { return "on_hit"; }
		}

		protected override void PlayEffect(Animator eft) {
			eft.Play("spread");
		}
		
		protected override void PostProcessEffectWrapper(GameObject wrapper) {
			wrapper.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}

		protected override ulong GetCooldownTime() {
			// With a zero cooldown every event plays, except when the clock reads earlier than the
			// last emit.
			return 0;
		}

		protected override void EffectLocater(GameObject wrapper, object param1, object param2) {
			var missle = param2 as Missle;
			Utils.AssertNotNull(missle);
			wrapper.transform.localPosition = viewRef.LogicPos2ActorPos(missle.AimPosition.x, missle.AimPosition.y, 0f);
			var raisePos = wrapper.transform.position;
			// Uses the same 0.0035 height factor as MissleActorV2, e.g. a height of 100 lifts the
			// effect by 0.35.
			raisePos.y += 0.0035f * missle.CurPositionZ;
			wrapper.transform.position = raisePos;
			wrapper.transform.rotation = viewRef.BattleActorRotateStub.transform.rotation;
		}
	}
}
