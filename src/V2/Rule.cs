/*
 * Decides whether one squad type attacks another, and with what priority, from a fixed table keyed
 * by attacker and target type.
 */
using System.Collections.Generic;

namespace V2
{
	public class Rule
	{
		private static Dictionary<string, int> squadTypePriorityDict = new Dictionary<string, int>
		{
			{"TROOP_SQUAD-TROOP_SQUAD", 3}, {"TROOP_SQUAD-ARROW_TOWER_SQUAD", 2}, {"TROOP_SQUAD-WALL_SQUAD", 1}, {"TROOP_SQUAD-MANGONEL_SQUAD", 1},
			{"ARROW_TOWER_SQUAD-TROOP_SQUAD", 2}, {"ARROW_TOWER_SQUAD-MANGONEL_SQUAD", 1},
			{"MANGONEL_SQUAD-ARROW_TOWER_SQUAD", 2}, {"MANGONEL_SQUAD-WALL_SQUAD", 1}, {"MANGONEL_SQUAD-TROOP_SQUAD", -1}
		};

		public static bool WillAttack(BaseSquad who, BaseSquad toWhom) {
			// The key is the two ST values joined by a dash, and a pair missing from the table
			// throws. Mangonels score −1 against troops, so they never attack them.
			return Rule.squadTypePriorityDict[who.ST + "-" + toWhom.ST] > 0;
		}

		public static int AttackPriority(BaseSquad who, BaseSquad toWhom) {
			return Rule.squadTypePriorityDict[who.ST + "-" + toWhom.ST];
		}

		public Rule() {}
	}
}
