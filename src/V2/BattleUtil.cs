/*
 * Static helpers for the battle code: feature switches, config loading, small math and bit-packing
 * functions, a unit dump, and cycle detection over any chain described by delegates. BattleRandom
 * draws from Unity's global random generator for floats, ints and bools.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace V2
{
	public class BattleUtil
	{
		public class BattleRandom
		{
			private long seed;
			
			public long Seed
			{
				get
				{
					return this.seed;
				}
			}
			
			public void SetSeed(long seed)
			{
				this.seed = seed;
			}
			
			public float RandomFloat(float min, float max)
			{
				return UnityEngine.Random.Range(min, max);
			}
			
			public int RandomInt(int min, int max)
			{
				// Unity's int Range excludes max, so RandomInt(0, 3) yields 0, 1 or 2.
				return UnityEngine.Random.Range(min, max);
			}
			
			public bool RandomBool()
			{
				// True when the draw lands above zero, which happens about half the time.
				return this.RandomFloat(-1f, 1f) > 0f;
			}
		}

		#region 改变英雄/指挥官/官员的AI动画及其他动作

		public delegate object moveNextProc(object node);
		public delegate bool nodeEqualProc(object node1, object node2);
		public const bool trigger_UseSyntheticAnimator = false;
		public const int smoothThreshold = 20;
		public const float EPSILON = 0.0001f;
		public static bool trigger_UseAspectSmoother = true;
		public static bool trigger_SeekOfficialPair = false;
		public static bool trigger_UseFlocking = true;			// 主总开关
		public static bool trigger_UnitCanDieUnprovoked = true;	// 允许站着死
		public static bool trigger_UseAttackPosition = false;	// 不使用攻击格
		public static bool trigger_UseFixedTroopUnitAngle = true;
		public static bool trigger_UseCommander = false;
		public static bool trigger_IgnoreFlockOfTargetSquad = true;
		public static bool trigger_archerUnanimous = true;

		#region Trigger Help Functions
		public static BattleConfig GetBattleConfig()
		{
			BattleConfig config = null;
			// When the asset is missing, a default BattleConfig is serialised to battle_config.txt
			// under Assets/Resources/Battle and returned. That relative path resolves against the
			// process working directory.
			TextAsset asset = Resources.Load<TextAsset>("Battle/battle_config");
			if (null == asset)
			{
				config = new BattleConfig();

				string content = Newtonsoft.Json.JsonConvert.SerializeObject(config);
				System.IO.File.WriteAllText("Assets/Resources/Battle/battle_config.txt", content);
			}
			else
			{
				// Fields absent from the JSON keep their initialiser defaults. The public
				// SquadMinionCount property is serialised too, and setting it on load rebuilds the
				// thresholds.
				config = Newtonsoft.Json.JsonConvert.DeserializeObject<BattleConfig>(asset.text);
			}

			return config;
		}
		#endregion
		#endregion

		#region 基础数学函数

		public static float Clamp(float value, float min, float max)
		{
			// Requires max >= min. Equal bounds return that bound.
			Utils.Assert(max >= min, string.Empty);
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static long TwoInt2Long(int front, int rear)
		{
			long lgFront = front;
			long lgRear = rear;
			// front fills the high 32 bits, and rear is sign-extended before the add, so a
			// negative rear borrows from the high half. For example, TwoInt2Long(1, -1) gives
			// 0xFFFFFFFF, which Long2TwoInt splits into (0, -1).
			return (lgFront << 32) + lgRear;
		}

		public static void Long2TwoInt(long lg, out int front, out int rear)
		{
			front = (int)(lg >> 32);
			// The mask keeps the low 32 bits, and the int cast reads them as signed.
			rear = (int)(lg & 0x00000000FFFFFFFF);
		}

		#endregion

		#region 调试变量显示

		public static void DumpSquad(TroopSquad s)
		{
		}
		
		public static void DumpUnit(TroopUnit u, int whichId = -1, int level = 0)
		{
			// A negative whichId selects every unit. Otherwise only the unit with that Id is
			// selected.
			if (whichId < 0 || whichId == u.Id)
			{
				if (level >= 0)
				{
					Say("" + u.Id + ":" + u._State + "=>" + u.position.x + "||" + u.position.y);
				}
			}
		}

		public static void Say(string s, bool cond = true) {
			if (cond) {
			}
		}

		#endregion
		#region Unsorted

		/// <summary>
		/// Tortoise-and-hare cycle detection: seekOne takes one step and seekTwo takes two each
		/// round, so they meet only if the chain loops. Returns the number of rounds before the
		/// meeting together with the meeting node. For a null head or a chain that ends, it returns
		/// (0, null).
		/// </summary>
		public static KeyValuePair<int, object> TrySeekCircleInChain(object head, moveNextProc moveNext, nodeEqualProc equal)
		{
			if (head != null)
			{
				int count = 0;
				object seekOne = head;
				object seekTwo = head;
				while (seekOne != null && seekTwo != null)
				{
					seekOne = moveNext(seekOne);
					seekTwo = moveNext(seekTwo);
					if (seekTwo != null)
					{
						seekTwo = moveNext(seekTwo);
					}
					if (seekOne != null && seekTwo != null && equal(seekOne, seekTwo))
					{
						return new KeyValuePair<int, object>(count, seekOne);
					}
					count++;
				}
			}
			return new KeyValuePair<int, object>(0, null);
		}
		#endregion
	}
}
