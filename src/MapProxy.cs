using System;
using System.Collections;
using System.Collections.Generic;
using common;
using proto_structs;
using UnityEngine;

/// <summary>
/// The world map: the static tiles (text asset "mapuint16": 1024 x 1024 little-endian words, row
/// by row, word layout in MapTileVO), the camp index (text asset "mapindex": MapIndex as JSON,
/// regions keyed "camp_level"), the server's tile contents by block, and the path search.
/// </summary>
public class MapProxy : Proxy
{
	public const string MAP_ASSET = "mapuint16";
	public const string INDEX_ASSET = "mapindex";

	private ushort[] _words;
	private MapIndex _index;
	private RemoteMapDataSource _source;
	private IMapAStar _astar;

	public override void DoInit()
	{
		_words = new ushort[MapConst.MAP_WIDTH * MapConst.MAP_HEIGHT];
		TextAsset map = Resources.Load<TextAsset>(MAP_ASSET);
		if (map == null || map.bytes.Length < _words.Length * 2)
		{
			// every tile stays a neutral Block
			DebugLogger.LogError("MapProxy: map asset " + MAP_ASSET + " missing or short");
			for (int i = 0; i < _words.Length; ++i)
			{
				_words[i] = (ushort)((int)CampType.CAMP_TYPE_NEUTRAL << 3);
			}
		}
		else
		{
			byte[] b = map.bytes;
			for (int i = 0; i < _words.Length; ++i)
			{
				_words[i] = (ushort)(b[2 * i] | (b[2 * i + 1] << 8));
			}
		}

		TextAsset index = Resources.Load<TextAsset>(INDEX_ASSET);
		_index = index != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<MapIndex>(index.text) : null;
		if (_index == null)
		{
			DebugLogger.LogError("MapProxy: map index " + INDEX_ASSET + " missing");
			_index = new MapIndex();
		}
		if (_index.camp2WayPoint == null) _index.camp2WayPoint = new Dictionary<CampType, Coord>();
		if (_index.camp2LeftStronghold == null) _index.camp2LeftStronghold = new Dictionary<CampType, Coord>();
		if (_index.camp2Regions == null) _index.camp2Regions = new Dictionary<string, Rect>();

		_source = new RemoteMapDataSource();
		App.SocketMgr.AddListener(ResponseId.MAP, OnRpMap);
	}

	public override void DoDestroy()
	{
		App.SocketMgr.RmListener(ResponseId.MAP, OnRpMap);
		_words = null;
		_index = null;
		_source = null;
		_astar = null;
	}

	#region static tiles

	public static bool IsInMap(int x, int y)
	{
		return x >= 0 && x < MapConst.MAP_WIDTH && y >= 0 && y < MapConst.MAP_HEIGHT;
	}

	/// <summary>
	/// Null outside the map. The tile is written into reuse when one is given, else into a new one.
	/// </summary>
	public MapTileVO GetTile(int x, int y, MapTileVO reuse = null)
	{
		if (!IsInMap(x, y))
		{
			return null;
		}
		MapTileVO tile = reuse != null ? reuse : new MapTileVO();
		return tile.Set(new Coord(x, y), _words[y * MapConst.MAP_WIDTH + x]);
	}

	public MapTileVO GetTile(Coord c, MapTileVO reuse = null)
	{
		return GetTile(c.x, c.y, reuse);
	}

	/// <summary>
	/// The waypoint tile of each camp, indexed by CampType value up to the neutral one; a camp
	/// without a waypoint has null.
	/// </summary>
	public MapTileVO[] GetWayPointsByCamp()
	{
		MapTileVO[] ret = new MapTileVO[(int)CampType.CAMP_TYPE_NEUTRAL + 1];
		foreach (var kv in _index.camp2WayPoint)
		{
			int i = (int)kv.Key;
			if (i >= 0 && i < ret.Length)
			{
				ret[i] = GetTile(kv.Value);
			}
		}
		return ret;
	}

	/// <summary>
	/// The four border fortresses in the order of the camp pairs N-E, E-S, W-N, S-W: the left
	/// fortress of E, S, N and W.
	/// </summary>
	public Coord[] GetStrongholdPts()
	{
		CampType[] order = { CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_W };
		Coord[] ret = new Coord[order.Length];
		for (int i = 0; i < order.Length; ++i)
		{
			_index.camp2LeftStronghold.TryGetValue(order[i], out ret[i]);
		}
		return ret;
	}

	/// <summary>
	/// The rectangle (x, y in tiles) of a camp's area of the given level; false and an empty
	/// rectangle when the index has none.
	/// </summary>
	public bool GetRegionRect(int camp, int level, out Rect region)
	{
		if (_index.camp2Regions.TryGetValue(camp + "_" + level, out region))
		{
			return true;
		}
		region = new Rect();
		return false;
	}

	/// <summary>
	/// Among the tiles within radius (per axis) of orig that pass the filter, the first by compare;
	/// null if none passes.
	/// </summary>
	public MapTileVO SearchTileVO(Coord orig, int radius, Predicate<MapTileVO> filter, Comparison<MapTileVO> compare)
	{
		MapTileVO best = null;
		MapTileVO probe = new MapTileVO();
		for (int y = orig.y - radius; y <= orig.y + radius; ++y)
		{
			for (int x = orig.x - radius; x <= orig.x + radius; ++x)
			{
				MapTileVO tile = GetTile(x, y, probe);
				if (tile == null || !filter(tile))
				{
					continue;
				}
				if (best == null || compare(tile, best) < 0)
				{
					best = tile;
					probe = new MapTileVO();
				}
			}
		}
		return best;
	}

	public string GetPVEPointName(Coord c)
	{
		return DI18n.T("pvetile.pvetile" + GetPVEPointLevel(c) + ".name");
	}

	// 0 when the tile is not a PVE point
	public uint GetPVEPointLevel(Coord c)
	{
		MapTileVO tile = GetTile(c);
		return (tile != null && tile.type == MapTileType.PVE) ? (uint)tile.pveLevel : 0;
	}

	/// <summary>
	/// The resource_tile row name of a resource type: RES_FOOD is "food".
	/// </summary>
	public static string getMapResourceKey(ResourceType type)
	{
		string name = type.ToString();
		if (name.StartsWith("RES_"))
		{
			name = name.Substring(4);
		}
		return name.ToLower();
	}

	// e.g. RES_WOOD level 3: "resource_tile.wood3.name"
	public static string GetMapResourceNameKey(ResourceType type, uint level)
	{
		return "resource_tile." + getMapResourceKey(type) + level + ".name";
	}

	#endregion

	#region server tile contents

	/// <summary>
	/// What the server said is on the tile; null until its block has arrived, or if the block is
	/// all Block tiles.
	/// </summary>
	public TileData GetTileData(int x, int y)
	{
		return _source.GetTileData(x, y);
	}

	public TileData GetTileData(Coord c)
	{
		return _source.GetTileData(c.x, c.y);
	}

	/// <summary>
	/// The blocks the map view shows; the ones not known yet are asked of the server.
	/// </summary>
	public void SetVisibleBlocks(List<uint> blockIds, bool forceReplace)
	{
		_source.SetVisibleBlocks(blockIds, forceReplace);
	}

	/// <summary>
	/// Asks for the block of this tile along with the visible ones, unless it is asked already.
	/// </summary>
	public void RequestCoordData(Coord c)
	{
		if (!IsInMap(c.x, c.y))
		{
			return;
		}
		List<uint> ids = new List<uint>(_source.VisibleBlocks);
		uint id = MapBlockData.TileCoord2BlockId(c.x, c.y);
		if (!ids.Contains(id))
		{
			ids.Add(id);
		}
		_source.SetVisibleBlocks(ids, false);
	}

	// each block posts MapDataReceived with the coord of its first tile
	private void OnRpMap(object obj)
	{
		RpMap rp = obj as RpMap;
		if (rp == null)
		{
			return;
		}
		_source.Cache.AddRawMapData(rp);
		Coord block = MapBlockData.BlockId2SubMapCoord(rp.blockId);
		App.EventMgr.Post(EventId.MapDataReceived, new Coord(block.x * MapBlockData.BLOCK_WIDTH, block.y * MapBlockData.BLOCK_HEIGHT));
	}

	#endregion

	#region moving and paths

	/// <summary>
	/// Shows the tile on the map: the map view moves there, or the map scene opens on it first.
	/// onFinish runs once the map shows the tile.
	/// </summary>
	public void MoveTo(Coord c, Action onFinish = null)
	{
		if (App.SceneMgr.IsInMapScene)
		{
			if (MapView.Current != null)
			{
				MapView.Current.MoveTo(c);
			}
			if (onFinish != null)
			{
				onFinish();
			}
			return;
		}
		SceneMap.EnterArg arg = new SceneMap.EnterArg();
		arg.action = SceneMap.EnterArg.Action.FocusOnTile;
		arg.coord = c;
		GameUtils.SwitchToMapScene(arg, null, onFinish);
	}

	/// <summary>
	/// Searches the route from src to dst (src and dst included) and hands it, with key, to onDone
	/// on a later frame; the route is null when there is none.
	/// </summary>
	public void StartCalcNewPath(Coord src, Coord dst, Action<List<Coord>, string> onDone, string key = null)
	{
		App.TaskMgr.Exec(CalcPathCo(src, dst, onDone, key));
	}

	private IEnumerator CalcPathCo(Coord src, Coord dst, Action<List<Coord>, string> onDone, string key)
	{
		yield return null;
		List<Coord> path = null;
		if (src == dst)
		{
			path = new List<Coord> { src };
		}
		else
		{
			try
			{
				if (_astar == null)
				{
					_astar = new MapAStarOp();
				}
				path = _astar.CalcPath(src, dst);
			}
			catch (Exception e)
			{
				// a leg without a route, or an index without the camps' waypoints
				DebugLogger.LogException(e);
			}
		}
		if (onDone != null)
		{
			onDone(path, key);
		}
	}

	#endregion
}
