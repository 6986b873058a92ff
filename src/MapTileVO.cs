using proto_structs;

/// <summary>
/// One tile of the static map, read from its 16-bit map word (MapProxy's "mapuint16"):
/// bits 0-2 MapTileType, bits 3-5 camp (CampType value), bits 6-7 level, bits 8-15 a parameter:
/// the pveLevel of a PVE tile, the second camp of a Stronghold, the MapLayout.Direction from an
/// Attachment to its master tile.
/// </summary>
public class MapTileVO
{
	/// <summary>
	/// Indexed by CampType value; also the camp strings of the tables (border_fortress_rule.belongs_to).
	/// </summary>
	public static readonly string[] CampName = new string[] { "north", "east", "south", "west", "neutral" };

	public Coord coord;
	public MapTileType type;
	public int camp;
	public int level;
	public int pveLevel;
	private int param;

	public CampType campType
	{
		get { return (CampType)camp; }
	}

	/// <summary>
	/// Fills this tile from its map word, so one instance can be reused for many lookups.
	/// </summary>
	public MapTileVO Set(Coord c, ushort word)
	{
		coord = c;
		type = (MapTileType)(word & 0x7);
		camp = (word >> 3) & 0x7;
		level = (word >> 6) & 0x3;
		param = word >> 8;
		pveLevel = type == MapTileType.PVE ? param : 0;
		return this;
	}

	// the MapTileType value
	public int GetTileType()
	{
		return (int)type;
	}

	public bool IsNeutral()
	{
		return camp == (int)CampType.CAMP_TYPE_NEUTRAL;
	}

	public bool IsSameCamp(MapTileVO other)
	{
		return other != null && other.camp == camp;
	}

	public bool IsSameCamp(int otherCamp)
	{
		return otherCamp == camp;
	}

	public bool IsSameCamp(CampType otherCamp)
	{
		return (int)otherCamp == camp;
	}

	/// <summary>
	/// The tile that owns the building an Attachment is part of; any other tile is its own master.
	/// </summary>
	public Coord GetMasterCoord()
	{
		if (type != MapTileType.Attachment)
		{
			return coord;
		}
		Coord c;
		MapAsterAlgorithm.GetNeighbor(coord, DirectionNeighborIndex[param % 6], out c);
		return c;
	}

	// MapLayout.Direction -> index in MapAsterAlgorithm.neighborsInfo
	static readonly int[] DirectionNeighborIndex = new int[] { 5, 1, 0, 4, 2, 3 };

	/// <summary>
	/// A stronghold lies between two camps: its own camp (the left one) and the one in its parameter.
	/// </summary>
	public CampType GetStrongholdLeftCamp()
	{
		return (CampType)camp;
	}

	public GDSKit.border_fortress_rule GetStrongholdGDS()
	{
		return BorderFortressProxy.GetFortressGDS((CampType)camp, (CampType)param);
	}

	public static string Camp2String(int camp)
	{
		return CampName[camp];
	}

	public static CampType String2Camp(string name)
	{
		int idx = System.Array.IndexOf(CampName, name);
		if (idx < 0)
		{
			throw new System.ArgumentException("unknown camp name " + name);
		}
		return (CampType)idx;
	}

	/// <summary>
	/// The camp across the map: north and south, east and west; neutral stays neutral.
	/// </summary>
	public static CampType GetOppositeCamp(CampType c)
	{
		switch (c)
		{
		case CampType.CAMP_TYPE_N: return CampType.CAMP_TYPE_S;
		case CampType.CAMP_TYPE_S: return CampType.CAMP_TYPE_N;
		case CampType.CAMP_TYPE_E: return CampType.CAMP_TYPE_W;
		case CampType.CAMP_TYPE_W: return CampType.CAMP_TYPE_E;
		default: return c;
		}
	}
}
