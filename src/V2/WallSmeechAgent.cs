/*
 * Spawns damage prefabs on a wall as its hp ratio falls past thresholds. The constructor pairs
 * each threshold in percents with a prefab name. Sync walks them from the next unused index and
 * emits every prefab whose threshold the current ratio has reached, so each one fires at most
 * once. Batched events keep only the latest ratio for the flush.
 */
using UnityEngine;

namespace V2
{
	public class WallSmeechAgent : BattleEffectAgent
	{
		private float[] percents;
		private string[] prefabNames;

		private GameObject root = null;

		private float lastPercent = 1.0f;

		private bool isDestroyed = false;

		private int idx = 0;

		public WallSmeechAgent(float[] percents, string[] prefabNames) {
			Utils.AssertNotNull(percents);
			Utils.AssertNotNull(prefabNames);
			Utils.Assert(percents.Length == prefabNames.Length, string.Empty);

			this.percents = percents;
			this.prefabNames = prefabNames;
		}

		protected override bool IsInterestedSignal(string signalCode, object param1, object param2) {
			return "Hitted" == signalCode;
		}

		public override void Init(GameObject root) {
			this.root = root;
		}

		public void Destroy() {
			idx = 0;
			root = null;
			percents = null;
			prefabNames = null;
			isDestroyed = true;
		}

		public override void OnBattleEventBatching(string signalCode, object param1, object param2) {
			var wall = param1 as WallUnit;
			Utils.AssertNotNull(wall);

			lastPercent = (float)(wall.SquadRef.Hp / wall.SquadRef.BaseData.hp);
		}

		public override void OnBattleEventOneShot(string signalCode, object param1, object param2) {
			var wall = param1 as WallUnit;
			Utils.AssertNotNull(wall);

			var sq = wall.SquadRef;
			Sync((float)(sq.Hp / sq.BaseData.hp));
		}

		protected override void DoFlushBatching() {
			Sync(lastPercent);
		}

		protected override bool IsEmptyBatching() {
			return false;
		}

		protected override void CleanUpBatching() { /* do nothing */ }

		private void Sync(float curPercent) {
			var len = percents.Length;
			// E.g. percents {0.75, 0.5, 0.25} and a ratio of 0.4 emit the first two prefabs and
			// leave idx at 2; the walk stops at the first threshold that is still below the ratio.
			for (var i = idx; i < len; i++) {
				if (percents[i] >= curPercent) {
					EmitSmeech(prefabNames[i]);
					idx = i + 1;
					continue;
				}
				else
					break;
			}
		}

		private void EmitSmeech(string prefabName) {
			App.ResMgr.Load<GameObject>(prefabName,
				(prefab) => {
					// A load that completes after Destroy adds nothing.
					if (!isDestroyed) {
						var wrapper = GameObject.Instantiate(prefab);
						Utils.AddChild(root, wrapper);
					}
				},
				(err) => { throw new UnityException(err); });
		}
	}
}
