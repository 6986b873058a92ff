/*
 * Stores tiles fetched from the map proxy in a dictionary keyed by coordinate.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapTilesCache{

	public const int kMapLod0 = 0;
	public const int kMapLod1 = 1;
	public const int kMapLod2 = 2;

	
	private Dictionary<Coord, MapTileVO> _tileCache = new Dictionary<Coord, MapTileVO>();
	
	public MapTilesCache()
	{

	}
	
	public MapTileVO RequestTile(Coord coord)
	{
		// Every request fetches from the proxy and replaces any cached entry for that coordinate.
		MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(coord,null) ;
		_tileCache[coord] = tile;
		return tile;
	}
	
	public void DropTile(Coord coord)
	{
		_tileCache.Remove(coord);
	}

}
