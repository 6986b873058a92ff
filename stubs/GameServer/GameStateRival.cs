// Game server stand-in: lords against lords. How long a new lord's city is protected from scouting and attack, and
// the camp, level, experience, resources and gold new lords are given (server settings).
namespace GameServerStandIn
{
	public partial class GameState
	{
		// s; -1: the parameter table's new_player_protection_time (a server setting, --protection).
		public long NewLordProtection = -1;
		// Null: the camp with the fewest lords (--camp).
		public proto_structs.CampType? NewLordCamp;
		// The lord level a new lord starts at (--level), with that level's experience and this much more (--exp).
		public uint NewLordLevel = 1;
		public ulong NewLordExp;
		// The food, wood and silver a new lord's city starts with (--resources).
		public ulong NewLordResources = 5000;
		// The gold a new lord starts with (--gold).
		public ulong NewLordGold = 500;
	}
}
