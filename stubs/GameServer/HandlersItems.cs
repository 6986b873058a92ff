// Game server stand-in: the bag items that move the city (see GameStateItems.cs), used or bought and used.
namespace GameServerStandIn
{
	using System;
	using common;
	using proto_structs;
	using Coord = global::Coord;

	public partial class Handlers
	{
		// item_type 4 moves to the tile in RelocateItemArgs, item_type 3 to a random one; one at a time.
		Action<Reply> RelocateItemUse(Player p, uint qty, int type, byte[] args)
		{
			if (qty != 1) throw new RuleException("Use one at a time.");
			m_St.CheckCityMovable(p);
			uint x, y;
			if (type == 4)
			{
				var a = args != null && args.Length > 0 ? (RelocateItemArgs)Protocol.Decode(typeof(RelocateItemArgs), args) : null;
				if (a == null) throw new RuleException("Choose where to move the city.");
				CheckCity(p, a.cityId);
				m_St.CheckCitySite(p, a.x, a.y);
				x = a.x; y = a.y;
			}
			else
			{
				Coord c = m_St.RandomCitySite(p);
				x = (uint)c.x; y = (uint)c.y;
			}
			return rp => { p.City.X = x; p.City.Y = y; rp.Push(ResponseId.CITY, Messages.City(p.City)); };
		}
	}
}
