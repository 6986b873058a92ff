using proto_structs;

/// <summary>
/// Names of the world-map tile prefabs and resource sprites.
/// </summary>
public static class MapPrefabDef
{
	// the resource types that have a tile prefab
	public static readonly ResourceType[] MapTileResourceTy = new ResourceType[] {
		ResourceType.RES_FOOD, ResourceType.RES_WOOD, ResourceType.RES_SILVER, ResourceType.RES_GOLD,
	};

	// prefab variants per resource type and camp: levels 1-2, 3-4, 5 and up
	public const uint MapTileResourceLvCount = 3;

	public static string GetMapTileBuffPfbName()
	{
		return "MapTileBuff";
	}

	// e.g. "MapTileCity_north_5"
	public static string GetMapTileCityPfbName(CampType camp, uint level)
	{
		return "MapTileCity_" + CampPart(camp) + "_" + level;
	}

	// e.g. "MapTileResource_north_food_1"
	public static string GetMapTileResourcePfbNameByIndex(CampType camp, ResourceType type, uint index)
	{
		return "MapTileResource_" + CampPart(camp) + "_" + MapProxy.getMapResourceKey(type) + "_" + index;
	}

	public static string GetMapTileResourcePfbNameByLevel(CampType camp, ResourceType type, uint level)
	{
		uint index = level <= 2 ? 0u : (level <= 4 ? 1u : 2u);
		return GetMapTileResourcePfbNameByIndex(camp, type, index);
	}

	// sprite of a resource tile, e.g. "resource_tile_food"
	public static string GetResourceTileIcon(ResourceType type)
	{
		return "resource_tile_" + MapProxy.getMapResourceKey(type);
	}

	// sprite of the resource itself, e.g. "icon_food"
	public static string GetResourceTypeIcon(ResourceType type)
	{
		return "icon_" + MapProxy.getMapResourceKey(type);
	}

	static string CampPart(CampType camp)
	{
		int i = (int)camp;
		return i >= 0 && i < MapTileVO.CampName.Length ? MapTileVO.CampName[i] : "neutral";
	}
}
