// Game server stand-in: the battles' part of the state beside the map's (GameStateMap fights them): what a monster
// point's drop adds to a battle's spoils, as the client's result dialog (BattleResultDialog) shows them.
namespace GameServerStandIn
{
	using proto_structs;

	public partial class GameState
	{
		// Food, wood and silver that drop come home with the squad, among the battle's resources.
		static bool CarriedHome(Reward r)
		{
			return r.type == ItemType.ITEM_FOOD || r.type == ItemType.ITEM_WOOD || r.type == ItemType.ITEM_SILVER;
		}

		// The result dialog lists items, generals and fragments as drops; resources join the battle's own.
		static void AddSpoil(HijackInfo loot, Reward r)
		{
			switch (r.type)
			{
				case ItemType.ITEM_FOOD: loot.food += r.num; break;
				case ItemType.ITEM_WOOD: loot.wood += r.num; break;
				case ItemType.ITEM_SILVER: loot.silver += r.num; break;
				default: loot.itemList.Add(r); break;
			}
		}
	}
}
