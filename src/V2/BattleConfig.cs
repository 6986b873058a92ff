/*
 * Holds the battle simulation's tunable settings and lookup tables. A static shared instance is
 * built in the static constructor. The bounds XMIN to XMAX and YMIN to YMAX define the battlefield
 * rectangle used by IsOutOfBattleField and by the lattice grid. Setting SquadMinionCount rebuilds
 * a quadratic threshold table, which UnitNumeric2LogicNumber uses to map a numeric troop value to
 * a minion count. Two static tables map type-name pairs such as "cavalry-archer" to factors.
 */
using System.Collections.Generic;

namespace V2
{
	public class BattleConfig
	{
		/// <summary>
		/// The field spans 4400 units in x and 4000 units in y.
		/// </summary>
		public const float XMAX = 1400;
		public const float XMIN = -3000;
		public const float YMAX = 2000;
		public const float YMIN = -2000;
		
		public static BattleConfig sharedInstance;
		public int attackerFactionId = 1;
		public int defenderFactionId = 2;
		/// <summary>
		/// Ten entries, paired by index with squadInitialPosY. Five slots sit at x = -750 and five
		/// at x = 750, and each column runs from y 940 down to -940 in steps of 470.
		/// </summary>
		public float[] squadInitialPosX = new float[]
		{ -750f, -750f, -750f, -750f, -750f, 750f, 750f, 750f, 750f, 750f };
		public float[] squadInitialPosY = new float[]
		{ 940f, 470f, 0f, -470f, -940f, 940f, 470f, 0f, -470f, -940f };
		public float chargeSpeedFactor = 1.4f;
		public float chargeDistanceAbsolute = -1f;
		public float chargeDistanceRelative = 10f;
		public float dstHUE_RED = 10;
		public float dstHUE_BLUE = 260;
		public float dstHUE_ORANGE = 50;
		public float dstHUE_GERRN = 100;
		public int attackerLayoutMode = 8;
		/// <summary>
		/// Backing field. Set it through SquadMinionCount so that displayThresholds stays
		/// consistent with it.
		/// </summary>
		public int squadMinionCount;
		public int fixedSquadColumnNumber = 8;
		public float squadMinionIntervalX = 55;
		public float squadMinionIntervalY = 55;
		public float squadMinionTrivialOffset = 7;
		public float flockSeperateFactor = 1.5f;
		public float flockCohesionFactor = 0.3f;
		public float flockAffectFactorOnMove = 8f;
		public float aiAffectFactorOnMove = 1f;
		public float flockAffectFactorOnFight = 8;
		public float aiAffectFactorOnFight = 1;
		public int unitTrackCountThreshold = 15;
		public float flockSeperateDesire_Cavalry = 75f;
		public float flockSeperateDesire_Swordman = 65f;
		public float flockSeperateDesire_Pikeman = 60f;
		public float flockSeperateDesire_Bowman = 55f;
		public float arrowHeightFactor = 0.25f;
		public float arrowSpeedMin = 700f;
		public float arrowSpeedMax = 900f;
		/// <summary>
		/// Keyed by troop type name, with four types.
		/// </summary>
		public Dictionary<string, float> troopAtkAnimScalaDuration = new Dictionary<string, float>()
		{
			{ "infantry",		0.85714287f },
			{ "pikeman",		0.71428573f },
			{ "cavalry",		0.71428573f },
			{ "archer",			0.5714286f },
		};
		public Dictionary<string, float> troopCheerAnimScalaDuration = new Dictionary<string, float>()
		{
			{ "infantry",		0.8f },
			{ "pikeman",		1.1428572f },
			{ "cavalry",		1f },
			{ "archer",			0.71428573f },
		};
		public List<SpaceInfo.Offset> meleeSiegePoints = new List<SpaceInfo.Offset>();
		public List<SpaceInfo.Offset> rangeSiegePoints = new List<SpaceInfo.Offset>();
		public float dogLeashDuration = 5;
		public float dogLeashDistance = 150;
		public float lattice_granularity = 40;
		/// <summary>
		/// Thresholds in ascending order, one per minion. They are rebuilt whenever
		/// SquadMinionCount is set.
		/// </summary>
		int[] displayThresholds;
		
		public BattleConfig()
		{
			// Assigning through the property builds displayThresholds for the default of 64.
			SquadMinionCount = 64;
		}
		
		public int SquadMinionCount 
		{
			get
			{
				return squadMinionCount;
			}
			set
			{
				squadMinionCount = value;
				displayThresholds = new int[squadMinionCount];
				// Threshold i is YMAX * i² / n², rounded to nearest. With n = 64 the denominator
				// is 2000/4096 ≈ 0.488, so i = 32 gives 500, i = 33 gives 532 and i = 64 gives
				// 2000.
				float denominator = YMAX / (squadMinionCount * squadMinionCount);
				for (int i = 1; i <= squadMinionCount; ++i)
				{
					float prod = denominator * i * i;
					displayThresholds[i-1] = (int)(prod + 0.5f);
				}
			}
		}
		
		public bool IsOutOfBattleField(float x, float y, float radius = 0)
		{
			// The radius widens the unit, so it counts as outside once any edge crosses a bound. A
			// point exactly on a bound stays inside.
			return x + radius > XMAX || x - radius < XMIN || y - radius < YMIN || y + radius > YMAX;
		}
		
		public int UnitNumeric2LogicNumber(int numeric)
		{
			// Returns the 1-based index of the first threshold strictly above numeric, or n + 1
			// once numeric reaches the last threshold. With n = 64, numeric 500 gives 33, 1999
			// gives 64 and 2000 gives 65.
			for (int i = 0; i < displayThresholds.Length; ++i)
			{
				if (numeric < displayThresholds[i])
				{
					return i + 1;
				}
			}
			return displayThresholds.Length + 1;
		}
		
		static BattleConfig()
		{
			// sharedInstance holds the defaults set by the instance constructor and the field
			// initialisers.
			BattleConfig.sharedInstance = new BattleConfig();
		}

		public Dictionary<string, float> conterRestrictionMap;

		/// <summary>
		/// Keys are "first-second" type names, and every same-type pair maps to 1. Compared with
		/// conterRestrictionReal, only three entries differ: cavalry-archer (0.6 vs 0.91),
		/// archer-infantry (2 vs 1) and archer-cavalry (0.85 vs 1).
		/// </summary>
		public static Dictionary<string, float> conterRestrictionFTE = new Dictionary<string, float>()
		{
			{"infantry-infantry",		1},
			{"pikeman-pikeman",			1},
			{"cavalry-cavalry",			1},
			{"archer-archer",			1},

			{"infantry-pikeman",		1.2f},
			{"infantry-cavalry",		0.830f},
			{"infantry-archer",			0.910f},
			{"infantry-wall",			1},
			{"infantry-arrowtower",		1},
			{"infantry-mangonel",		1},

			{"pikeman-infantry",		0.83f},
			{"pikeman-cavalry",			1.2f},
			{"pikeman-archer",			0.910f},
			{"pikeman-wall",			1},
			{"pikeman-arrowtower",		1},
			{"pikeman-mangonel",		1},

			{"cavalry-infantry",		1.2f},
			{"cavalry-pikeman",			0.83f},
			{"cavalry-archer",			0.6f},
			{"cavalry-wall",			1},
			{"cavalry-arrowtower",		1},
			{"cavalry-mangonel",		1},
			
			{"archer-infantry",			2f},
			{"archer-pikeman",			1},
			{"archer-cavalry",			0.85f},
			{"archer-wall",				1},
			{"archer-arrowtower",		1},
			{"archer-mangonel",			1},

			{"arrowtower-infantry",		(1f)},
			{"arrowtower-cavalry",		(1f)},
			{"arrowtower-archer",		(1f)},
			{"arrowtower-wall",			(1f)},
			{"arrowtower-mangonel",		0.87f},

			{"mangonel-arrowtower",		1.15f},
			{"mangonel-wall",			1.15f},
		};

		/// <summary>
		/// Has the same 35 keys as conterRestrictionFTE.
		/// </summary>
		public static Dictionary<string, float> conterRestrictionReal = new Dictionary<string, float>()
		{
			{"infantry-infantry",		1},
			{"pikeman-pikeman",			1},
			{"cavalry-cavalry",			1},
			{"archer-archer",			1},
			
			{"infantry-pikeman",		1.2f},
			{"infantry-cavalry",		0.830f},
			{"infantry-archer",			0.910f},
			{"infantry-wall",			1},
			{"infantry-arrowtower",		1},
			{"infantry-mangonel",		1},
			
			{"pikeman-infantry",		0.83f},
			{"pikeman-cavalry",			1.2f},
			{"pikeman-archer",			0.910f},
			{"pikeman-wall",			1},
			{"pikeman-arrowtower",		1},
			{"pikeman-mangonel",		1},
			
			{"cavalry-infantry",		1.2f},
			{"cavalry-pikeman",			0.83f},
			{"cavalry-archer",			0.910f},
			{"cavalry-wall",			1},
			{"cavalry-arrowtower",		1},
			{"cavalry-mangonel",		1},

			{"archer-infantry",			1f},
			{"archer-pikeman",			1},
			{"archer-cavalry",			1},
			{"archer-wall",				1},
			{"archer-arrowtower",		1},
			{"archer-mangonel",			1},
			
			{"arrowtower-infantry",		(1f)},
			{"arrowtower-cavalry",		(1f)},
			{"arrowtower-archer",		(1f)},
			{"arrowtower-wall",			(1f)},
			{"arrowtower-mangonel",		0.87f},

			{"mangonel-arrowtower",		1.15f},
			{"mangonel-wall",			1.15f},
		};

	}
}
