/*
 * Tracks where a wall is hit across five vertical bands and posts per-band damage factors. Each
 * hit is counted in a band chosen by the hit's y. Each factor then becomes the wall's hp loss
 * scaled by that band's count relative to the busiest band, and it never drops below its previous
 * value.
 */
using System;
using UnityEngine;

namespace V2
{
	public class WallDamageEffectAgent : BattleEffectAgent
	{
		private float[] damageFactors = new float[5];
		private int[] damageCounts = new int[5];

		private float[] exchanges = null;

		public WallDamageEffectAgent() {
		}

		protected override bool IsInterestedSignal(string signalCode, object param1, object param2) {
			return signalCode == "WallMeleeHit" || signalCode == "WallRangeHit";
		}

		public override void Init(GameObject root) { /* do nothing */ }

		public override void OnBattleEventOneShot(string signalCode, object param1, object param2) {
			var wall = param1 as WallUnit;
			Utils.AssertNotNull(wall);

			SpaceInfo loc = null;
			if ("WallMeleeHit" == signalCode)
				loc = param2 as SpaceInfo;
			else if (("WallRangeHit" == signalCode))
				loc = (param2 as Missle).AimPosition;
			Utils.AssertNotNull(loc);

			// Bands by y: |y| < 400 is the middle index 2; below 1200 it is 1 for positive y and 3
			// otherwise; beyond that it is 0 or 4.
			var yy = Math.Abs(loc.y);
			if (yy < 400)
				damageCounts[2]++;
			else if (yy < 1200)
				damageCounts[loc.y > 0 ? 1 : 3]++;
			else
				damageCounts[loc.y > 0 ? 0 : 4]++;

			this.SyncFactors(wall);
		}

		private void SyncFactors(WallUnit wall) {
			var dirty = false;
			exchanges = (float[])damageFactors.Clone();

			// The maximum count is never zero here, since the caller has just incremented one
			// count.
			var maxCount = 0;
			var len = damageFactors.Length;
			for (int i = 0; i < len; i++) {
				maxCount = Math.Max(maxCount, damageCounts[i]);
			}

			var loss = 1 - (wall.SquadRef.Hp / wall.SquadRef.BaseData.hp);
			for (int i = 0; i < len; i++) {
				// E.g. a loss of 0.4 with counts {0, 2, 4, 0, 0} gives index 1 a factor of 0.2 and
				// index 2 a factor of 0.4.
				var f = (float)loss * damageCounts[i] / maxCount;
				if (f > exchanges[i])
					exchanges[i] = f;
			}

			for (int i = 0; i < len; i++) {
				// Changes are compared in truncated tenths, so going from 0.34 to 0.38 posts
				// nothing, while going from 0.38 to 0.41 does.
				var dbl1 = (int)(exchanges[i] * 10);
				var dbl2 = (int)(damageFactors[i] * 10);
				if (dbl1 != dbl2) {
					dirty = true;
					break;
				}
			}

			// The posted array is a fresh clone, and later hits do not write to it again.
			damageFactors = exchanges;
			if (dirty)
				App.EventMgr.Post(EventId.DefenceWallDamaged, damageFactors);
		}

		public override void OnBattleEventBatching(string signalCode, object param1, object param2) {
			this.OnBattleEventOneShot(signalCode, param1, param2);
		}

		protected override bool IsEmptyBatching() {
			return false;
		}

		protected override void DoFlushBatching() { /* do nothing */ }

		protected override void CleanUpBatching() { /* do nothing */ }
	}
}
