// Game server stand-in: the generals' part of the rewards: a general the lord already has comes as its fragments.
namespace GameServerStandIn
{
	public partial class GameState
	{
		// BattleResultDialog: an owned general drops as "<name>_fragment", the exchange count of general_fragment_state.
		public void GiveOwnedGeneral(Player p, string general)
		{
			GdsRow fs = Gds["general_fragment_state"].By("general_fragment_name", general + "_fragment");
			if (fs != null) AddFragments(p, fs.Str("general_fragment_name"), fs.Int("generl_exchange_fragment"));
		}
	}
}
