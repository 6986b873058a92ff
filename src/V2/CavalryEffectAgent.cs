/*
 * Shows a dust animation on a cavalry actor while its unit and squad are moving or rushing at more
 * than 60% speed. One-shot events apply that state at once. Batched events only record the latest
 * play flag and speed, and the flush applies that last record. The dust is rotated from the
 * actor's Aspect2d, and its animator speed follows the unit's speed percent.
 */
using UnityEngine;

namespace V2
{
	public class CavalryEffectAgent : BattleEffectAgent
	{
		private TroopActorV2 actorRef;

		private GameObject dustRoot;

		private Animator dustAnimator;

		private bool lastShouldPlay;

		private float lastSpeedPercent;

		public CavalryEffectAgent(TroopActorV2 actorRef) {
			this.actorRef = actorRef;
		}

		/// <summary>
		/// Every signal is accepted; each handler then requires param1 to be a TroopUnit.
		/// </summary>
		protected override bool IsInterestedSignal(string signalCode, object param1, object param2) {
			return true;
		}

		public override void Init(GameObject root) {
			dustRoot = Utils.FindChild(root, "cavalry_dust");
			Utils.AssertNotNull(dustRoot);

			dustAnimator = dustRoot.GetComponent<Animator>();
			// Starting at a random point of the clip keeps several cavalry units from showing the
			// same dust frame.
			dustAnimator.Play("dust", 0, Random.Range(0f, 1f));
			dustRoot.SetActive(false);

			SyncDustAspect();
		}

		public override void OnBattleEventOneShot(string signalCode, object param1, object param2) {
			var tu = param1 as TroopUnit;
			Utils.AssertNotNull(tu);

			SyncAnim(ShouldPlay(tu), tu.SpeedPercent);
		}

		private bool ShouldPlay(TroopUnit tu) {
			var playCond1 = tu.TroopSquadRef.IsMoving || tu.TroopSquadRef.IsRushing;
			var playCond2 = tu._State == TroopUnit.State.Moving || tu._State == TroopUnit.State.Rushing;
			var playCond3 = tu.SpeedPercent > 0.6;
			var shouldPlay = playCond1 && playCond2 && playCond3;
			return shouldPlay;
		}

		public override void OnBattleEventBatching(string signalCode, object param1, object param2) {
			var tu = param1 as TroopUnit;
			Utils.AssertNotNull(tu);

			// Only the latest event is kept, so several batched events collapse into one update at
			// flush.
			this.lastShouldPlay = ShouldPlay(param1 as TroopUnit);
			this.lastSpeedPercent = tu.SpeedPercent;
		}

		protected override bool IsEmptyBatching() {
			return false; // never empty
		}

		protected override void DoFlushBatching() {
			SyncAnim(this.lastShouldPlay, this.lastSpeedPercent);
		}

		protected override void CleanUpBatching() { /* do nothing */ }

		private void SyncAnim(bool shouldPlay, float speedPercent) {
			if (shouldPlay) {
				if (!dustRoot.activeSelf) {
					dustRoot.SetActive(true);
					// The random restart happens only when the dust turns on, not on every update.
					dustAnimator.Play("dust", 0, Random.Range(0f, 1f));
				}
				SyncDustAspect();
				SyncDustSpeed(speedPercent);
			}
			else {
				if (dustRoot.activeSelf) {
					dustRoot.SetActive(false);
				}
			}
		}

		private void SyncDustAspect() {
			// Rotation is the actor's Aspect2d advanced by PI through SpaceInfo.IncAngle,
			// converted to degrees about the z axis.
			var spinRad = SpaceInfo.IncAngle(actorRef.Aspect2d, Mathf.PI);
			dustRoot.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * spinRad);
		}

		private void SyncDustSpeed(float percent) {
			percent = BattleUtil.Clamp(percent, 0f, 1f);
			if (percent < 0.5) {
				dustRoot.SetActive(false);
				return;
			}

			// E.g. a speed percent of 0.8 plays the dust at 0.8 speed.
			dustAnimator.speed = percent;
		}
	}
}
