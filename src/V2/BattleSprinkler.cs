/*
 * Gives each minion in a squad a fixed, slightly randomised offset from the squad's position, and
 * picks attack points around targets. Register stores each minion's layout position relative to
 * the squad, plus random jitter of up to 15 units per axis. SprinkleUnitInSquad returns the squad
 * position plus that stored offset, so minions move with the squad in formation. InitAttackOffsets
 * must run before either attack-offset method, because it fills the shared unit vectors those
 * methods index.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

namespace V2
{
	public class BattleSprinkler
	{
		public const float MIN_OFFSET = 0;
		public const float MAX_OFFSET = 15;

		private Dictionary<TroopSquad, Vector2[]> offsets = new Dictionary<TroopSquad, Vector2[]>();
		
		private Dictionary<TroopSquad, SpaceInfo[]> bolts = new Dictionary<TroopSquad, SpaceInfo[]>();

		private Dictionary<TroopUnit, int[]> knownPossess = new Dictionary<TroopUnit, int[]>();

		public void Register(TroopSquad s, Context ctx)
		{
			int cnt = s.minions.Count;
			
			Vector2[] vals = new Vector2[cnt];
			SpaceInfo[] bolts_ = new SpaceInfo[cnt];
			
			for (int i = 0; i < cnt; ++i)
			{
				// Sign and magnitude are drawn separately, giving jitter between -15 and 15 on
				// each axis.
				bool xIsPos = UnityEngine.Random.Range(-1f, 1f) > 0;
				bool yIsPos = UnityEngine.Random.Range(-1f, 1f) > 0;
				
				float xSprinkled = UnityEngine.Random.Range(MIN_OFFSET, MAX_OFFSET) * (xIsPos ? 1 : -1);
				float ySprinkled = UnityEngine.Random.Range(MIN_OFFSET, MAX_OFFSET) * (yIsPos ? 1 : -1);

				SpaceInfo pos = ctx.squadLayout.GetMinionPos(s, i, ctx);
				vals[i] = new Vector2(pos.x - s.Position.x + xSprinkled, pos.y - s.Position.y + ySprinkled);
				// One SpaceInfo per minion, overwritten on every SprinkleUnitInSquad call for that
				// minion.
				bolts_[i] = new SpaceInfo(0, 0);
			}
			
			// Dictionary.Add throws if the squad is already registered, so unregister it first.
			offsets.Add(s, vals);

			bolts.Add(s, bolts_);
		}

		public void UnRegister(TroopSquad s, Context ctx)
		{
			offsets.Remove(s);
			bolts.Remove(s);
		}

		public SpaceInfo SprinkleUnitInSquad(TroopSquad sq, int idx)
		{
			// Returns the stored per-minion object after overwriting it. A caller that keeps the
			// result will see it change on the next call for the same minion.
			SpaceInfo result = bolts[sq][idx];
			Vector2 val = offsets[sq][idx];
			result.x = sq.Position.x + val.x;
			result.y = sq.Position.y + val.y;
			return result;
		}

		private static double[] X_OFFSETS = null;
		public static double[] Y_OFFSETS = null;
		public void InitAttackOffsets(int mode)
		{
			// A mode below 1 is raised to 1.
			mode = Math.Max(mode, 1);

			X_OFFSETS = new double[mode];
			Y_OFFSETS = new double[mode];

			// Angles run 0, -π/mode, and so on down to -(mode-1)π/mode, over the negative-y half
			// circle. With mode 4 the vectors are (1,0), (0.71,-0.71), (0,-1) and (-0.71,-0.71).
			double delta = Math.PI / mode;
			double rad = 0;

			for (int i = 0; i < mode; ++i)
			{
				X_OFFSETS[i] = Math.Cos(rad);
				Y_OFFSETS[i] = Math.Sin(rad);

				rad -= delta;
			}
		}

		public SpaceInfo.Offset GetMinionAttackOffset(TroopUnit self, TroopUnit target)
		{
			// Claim counts per target only ever increase here, so claimed slots stay counted
			// across calls.
			if (!knownPossess.ContainsKey(target))
			{
				knownPossess.Add(target, new int[X_OFFSETS.Length]);
			}

			int[] ownerPossess = knownPossess[target];

			// The smaller of the two attack radii sets how far from the target the chosen point
			// lies.
			float radius = Math.Min(self.attr.atk_radius, target.attr.atk_radius);
			
			int idxBest = -1;
			int posRecord = int.MaxValue;
			float distRecord = float.MaxValue;
			// Picks the least-claimed slot and breaks ties by the smaller Distance2 from self. For
			// example, with counts [1,0,0] only slots 1 and 2 are compared by distance.
			for (int i = 0; i < ownerPossess.Length; ++i)
			{
				float dist = SpaceInfo.Distance2(self.position.x, target.position.x + (float)X_OFFSETS[i] * radius, self.position.y, target.position.y + (float)Y_OFFSETS[i] * radius);

				if (ownerPossess[i] < posRecord)
				{
					idxBest = i;
					posRecord = ownerPossess[i];
					distRecord = dist;
				}
				else if (ownerPossess[i] == posRecord)
				{
					if (dist < distRecord)
					{
						idxBest = i;
						posRecord = ownerPossess[i];
						distRecord = dist;
					}
				}
			}

			// The chosen slot is claimed, so the next attacker of this target favours another
			// slot.
			ownerPossess[idxBest] ++; 

			return new SpaceInfo.Offset((float)X_OFFSETS[idxBest] * radius, (float)Y_OFFSETS[idxBest] * radius);
		}
		
		/// <summary>
		/// Picks the slot nearest to self without claiming it, so several callers can get the same
		/// slot.
		/// </summary>
		public SpaceInfo.Offset GetCommanderAttackOffset(TroopUnit self, TroopUnit target)
		{
			int LEN = X_OFFSETS.Length;

			float radius = Math.Min(self.attr.atk_radius, target.attr.atk_radius);
			
			SpaceInfo foe = target.position.Clone();
			int idxBest = -1;
			float distRecord = -1;
			for (int i = 0; i < LEN; ++i)
			{
				foe.Update((float)X_OFFSETS[i], (float)Y_OFFSETS[i]);
				float dist = SpaceInfo.Distance(self.position, foe);
				if (distRecord < 0 || dist < distRecord)
				{
					distRecord = dist;
					idxBest = i;
				}
			}

			return new SpaceInfo.Offset((float)X_OFFSETS[idxBest] * radius, (float)Y_OFFSETS[idxBest] * radius);
		}
	}
}
