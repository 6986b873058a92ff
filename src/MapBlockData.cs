using System;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

/// <summary>
/// Tile contents for one 16x16 block of the map, filled from a server RpMap message.
/// </summary>
public class MapBlockData
{
	public const int BLOCK_WIDTH = 16;
	public const int BLOCK_HEIGHT = 16;
	
	private uint blockId  = 0;
	private long lastUpdateAt = 0;
	private Dictionary<UInt64, TileData> dataDict = new Dictionary<UInt64, TileData>();
	
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="MapBlockData"/> is dummy.
	/// </summary>
	/// <value>
	/// <c>true</c> if is dummy; otherwise, <c>false</c>.
	/// </value>
	public bool IsDummy {get; set;}
	
	/// <summary>
	/// Only the factories create instances; a block counts as a dummy until SetData runs.
	/// </summary>
	private MapBlockData()
	{
		IsDummy = true;
	}
	/// <summary>
	/// Converts the tile PosInt to block pos.
	/// </summary>
	/// <returns>
	/// blockId in the submap contains the given global position
	/// </returns>	
	/// <param name='x'>
	/// global tile pos x
	/// </param>
	/// <param name='y'>
	/// global tile pos y
	/// </param>
	public static uint TileCoord2BlockId(int x, int y)
	{
		// There are 64 blocks per row (1024/16). Example: tile (35,20) gives block (2,1), so the
		// id is 2 + 1*64 = 66.
		int blockx = x / BLOCK_WIDTH;
		int blocky = y / BLOCK_HEIGHT;
		int blockid = blockx + blocky * (MapConst.MAP_WIDTH / BLOCK_WIDTH);
		return (uint)blockid;
	}
	
	/// <summary>
	/// Converts the block identifier to sub map coord.
	/// </summary>
	/// <returns>
	/// The sub map coord of the block.
	/// </returns>
	/// <param name='blockId'>
	/// Block identifier.
	/// </param>
	public static Coord BlockId2SubMapCoord(uint blockId )
	{
		// Reverses TileCoord2BlockId into block coordinates, not tile coordinates: id 66 gives
		// (2,1).
		uint y = blockId / ((uint) MapConst.MAP_WIDTH / BLOCK_WIDTH);
		uint x = blockId - y * ((uint) MapConst.MAP_WIDTH / BLOCK_WIDTH);
		return  new Coord((int)x, (int)y);
	}
	
	
	public static MapBlockData CreateDummyBlock()
	{
		var block = new MapBlockData();
		return block;
	}
	
	public static MapBlockData CreateDataBlock(proto_structs.RpMap proto)
	{
		var block = new MapBlockData();
		block.SetData(proto);
		return block;
	}
	
	/// <summary>
	/// Gets the block identifier.
	/// </summary>
	/// <value>
	/// The block identifier.
	/// </value>
	public uint BlockId
	{
		get {return blockId;}
	}
	
	/// <summary>
	/// Gets the last update time.
	/// </summary>
	/// <value>
	/// The last update time.
	/// </value>
	public long LastUpdateAt
	{
		get {return lastUpdateAt;}
	}
	
	/// <summary>
	/// Gets the local tile data by global tile pos
	/// </summary>
	/// <returns>
	/// The tile data.
	/// </returns>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	public TileData GetTileData(int x, int y)
	{
		var key = GetKey ((uint) x, (uint) y);
		TileData r = null;
		
		dataDict.TryGetValue (key, out r);
	
		return r;
	}
	
	public void ClearAll()
	{
		// lastUpdateAt and IsDummy are left unchanged here.
		blockId = 0;
		dataDict.Clear();
	}
	
	/// <summary>
	/// Replaces all content. Dictionary.Add throws on a repeated key, so each tile may appear only
	/// once across cities, resources, buffs and capitals.
	/// </summary>
	public void SetData(proto_structs.RpMap data)
	{
		ClearAll();
		this.IsDummy = false;
		blockId = data.blockId;
		
		lastUpdateAt = data.lastUpdatedAt;
		
		foreach (proto_structs.MapCity city in data.mapCities)
		{
			var key = GetKey (city.x, city.y);
			TileData tile = new TileData ();
			
			tile.cityData = city;
			dataDict.Add (key, tile);
		}
		
		foreach (proto_structs.MapResource res in data.mapResources)
		{
			var key = GetKey (res.x, res.y);
			TileData tile = new TileData ();
			
			tile.resourceData = res;
			dataDict.Add (key, tile);
		}
		
		foreach (proto_structs.MapBuff buff in data.mapBuffs)
		{
			var key = GetKey (buff.x, buff.y);
			TileData tile = new TileData ();
			
			tile.mapBuffData = buff;
			dataDict.Add (key, tile);
		}
		
		foreach (proto_structs.MapCityWarCapital captial in data.mapCityWarCapitals)
		{
			var key = GetKey (captial.x, captial.y);
			TileData tile = new TileData ();
			
			tile.captialData = captial;
			dataDict.Add (key, tile);
		}
	}
	
	/// <summary>
	/// x goes in the high 32 bits and y in the low 32, so every (x,y) pair has its own key.
	/// </summary>
	private UInt64 GetKey(uint x, uint y)
	{
		return ((UInt64)x << 32) + y;
	}
}
