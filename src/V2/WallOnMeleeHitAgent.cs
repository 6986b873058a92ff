/*
 * Plays the smash effect where a melee hit lands on a wall. The effect is placed from the hit's
 * SpaceInfo, raised a little and turned to the battle's actor rotation, with a random cooldown
 * between plays.
 */
using System;
using UnityEngine;

namespace V2
{
	public class WallOnMeleeHitAgent : WallHitEffectAgent
	{
		protected BattleView viewRef;

		public WallOnMeleeHitAgent(BattleView viewRef) {
			this.viewRef = viewRef;
		}

		protected override bool IsInterestedSignal(string signalCode, object param1, object param2) {
			return "WallMeleeHit" == signalCode;
		}

		protected override string ContainerName {
			get { return "WallMeleeHit".ToString(); }
		}

		protected override string PrefabName {
			get { return "wall_on_smash"; }
		}

		protected override string AnimationClipName {
			get { return "wall_on_smash"; }
		}

		protected override void PlayEffect(Animator eft) {
			eft.Play("on_smash");
		}
		
		protected override void PostProcessEffectWrapper(GameObject wrapper) {
			wrapper.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}

		protected override ulong GetCooldownTime() {
			// Random.Range with ints excludes the upper bound, so the cooldown is 100 to 399 ms.
			return (ulong)UnityEngine.Random.Range(100, 400);
		}

		protected override void EffectLocater(GameObject wrapper, object param1, object param2) {
			var loc = param2 as SpaceInfo;
			Utils.AssertNotNull(loc);
			// Logic x and y are mapped to a local position first; the random 0.2 to 0.3 lift is
			// then applied in world space.
			wrapper.transform.localPosition = viewRef.LogicPos2ActorPos(loc.x, loc.y, 0f);
			var raisePos = wrapper.transform.position;
			raisePos.y += UnityEngine.Random.Range(0.2f, 0.3f);
			wrapper.transform.position = raisePos;
			wrapper.transform.rotation = viewRef.BattleActorRotateStub.transform.rotation;
		}
	}
}
