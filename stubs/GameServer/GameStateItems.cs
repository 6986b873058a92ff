// Game server stand-in: the city moves that bag items make (item_type 4 advancedmovecity to a chosen tile, item_type 3
// randommovecity to a free tile of the lord's camp), checked as the client checks them (MapOpenSpaceInfoView,
// GameUtils.IsAnchorableTile and CanDoRelocate).
namespace GameServerStandIn
{
	using System;
	using proto_structs;
	using Coord = global::Coord;

	public partial class GameState
	{
		// A Camp tile of the lord's camp or the neutral land, its area unlocked at the lord's level, with no city on it.
		public void CheckCitySite(Player p, uint x, uint y)
		{
			MapTileVO t = Map.Tile((int)x, (int)y);
			if (t == null || t.type != MapTileType.Camp) throw new RuleException("A city can't stand at (" + x + ", " + y + ").");
			bool neutral = t.IsSameCamp(CampType.CAMP_TYPE_NEUTRAL);
			if (!neutral && !t.IsSameCamp(p.Camp)) throw new RuleException("That land belongs to another camp.");
			string area = t.level == 1 ? "move_to_middle_area" : t.level == 2 ? "move_to_high_area" : neutral ? "move_to_neutral_area" : null;
			if (area != null) CheckUnlocked(p, area);
			if (CityAt(p.RealmId, x, y) != null) throw new RuleException("There is a city at (" + x + ", " + y + ") already.");
		}

		// CanDoRelocate: no march of the lord may be out.
		public void CheckCityMovable(Player p)
		{
			if (MarchesOf(p).Count > 0) throw new RuleException("A march is out: move the city when it is back.");
		}

		// A free outer tile of the lord's camp, drawn at random.
		public Coord RandomCitySite(Player p)
		{
			for (int i = 0; i < 10000; i++)
			{
				int x = m_Random.Next(WorldMap.Size), y = m_Random.Next(WorldMap.Size);
				MapTileVO t = Map.Tile(x, y);
				if (t != null && t.type == MapTileType.Camp && t.level == 0 && t.IsSameCamp(p.Camp) && CityAt(p.RealmId, (uint)x, (uint)y) == null)
					return new Coord(x, y);
			}
			throw new RuleException("There is no free place in your camp.");
		}
	}
}
