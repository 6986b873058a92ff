/*
 * Serves map tile data from a bounded cache of map blocks keyed by block id, which is filled from
 * server map protos. GetTileData turns a tile coordinate into its block id and checks the single
 * remembered block first. On a miss it falls back to the cache and remembers whatever came back.
 * The player's own city tile is built locally from the proxies instead, then has a few fields
 * overlaid from the server block when that block is cached.
 */
using System.Collections.Generic;
using System.Linq;
using proto_structs;

public class MapDataCache
{
	public const int CACHE_SIZE = 20;
	Utils.LatestifyCache<uint, MapBlockData> cache = new Utils.LatestifyCache<uint, MapBlockData>(CACHE_SIZE);
    /// <summary>
    /// Block found by the last cache lookup in GetTileData; it may hold null after a miss, which
    /// makes the next call fetch again.
    /// </summary>
    MapBlockData hotSpot;
    MapBlockData dummyBlock = MapBlockData.CreateDummyBlock();

    public MapDataCache() { }

    public TileData GetTileData(int x, int y)
    {
        var blockId = MapBlockData.TileCoord2BlockId(x, y);
        var city = App.ProxyMgr.CityProxy.city;
        // fake a map-city for self city
        if (x == (int)App.ProxyMgr.CityProxy.city.x && y == (int)App.ProxyMgr.CityProxy.city.y)
        {
            return GetSelfCityTile();
        }
        MapBlockData blockData = null;
        if (hotSpot != null && hotSpot.BlockId == blockId)
        {
            blockData = hotSpot;
        }
        else
        {
            blockData = cache.Fetch(blockId);
            hotSpot = blockData;
        }
        // A null block, for example one not yet received from the server, yields a null tile
        // rather than an error.
        return blockData != null ? blockData.GetTileData(x, y) : null;
    }

    public MapBlockData GetBlockData(uint blockId)
    {
        return cache.Fetch(blockId);
    }

	public void AddRawMapData(RpMap proto)
	{
		var block = MapBlockData.CreateDataBlock(proto);
		cache.Fill(block.BlockId, block);
        // Cleared because Fill may replace the very block the hot spot still references, which
        // would otherwise keep serving stale tiles.
        hotSpot = null;
	}


    TileData GetSelfCityTile()
    {
        var city = App.ProxyMgr.CityProxy.city;
        var tile = new TileData();
        tile.cityData = new MapCity();
        tile.cityData.cityName = DI18n.T("common.players-city-name",
            new Dictionary<string, object> { {"playerName", App.ProxyMgr.PlayerProxy.player.name} });
        tile.cityData.playerIcon = App.ProxyMgr.PlayerProxy.player.icon;
        tile.cityData.x = city.x;
        tile.cityData.y = city.y;
        tile.cityData.cityLevel = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Fortress.ToString()).level;
        tile.cityData.defenseUntil = city.defenseUntil;
        tile.cityData.satelliteCities.AddRange(App.ProxyMgr.CityProxy.city.satelliteCities);
        tile.cityData.camp = App.ProxyMgr.PlayerProxy.player.campType;
        var player = App.ProxyMgr.PlayerProxy.player;
        tile.cityData.playerId = player.id;
        tile.cityData.playerName = player.name;
        tile.cityData.playerLevel = player.level;
        // flag
        if (App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            var info = App.ProxyMgr.AllianceProxy.allianceInfo;
            if (info != null)
            {
                tile.cityData.allianceId = info.id;
                tile.cityData.allianceName = info.name;
                tile.cityData.allianceTag = info.tag;
                tile.cityData.allianceFlag = info.flag;
            }
        }
        // Overlay with data retrieved from server.
        var blockId = MapBlockData.TileCoord2BlockId((int)city.x, (int)city.y);
        var block = cache.Fetch(blockId);
        if (block != null) {
            var serverCityTile = block.GetTileData((int)city.x, (int)city.y);
            if (serverCityTile != null) {
                tile.cityData.placedFlagAlliance = serverCityTile.cityData.placedFlagAlliance;
                tile.cityData.camp = serverCityTile.cityData.camp;
            }
        }
        return tile;
    }
}
