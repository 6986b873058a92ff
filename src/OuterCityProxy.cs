/*
 * Works out outer city buildings and state from the main city proxy data, using a numeric slot id
 * scheme. A slot id is cityIndex*10000 + cityType*100 + buildIndex, and the decode and encode
 * helpers split or build it. Lookups filter CityProxy.bdlist by index and current type. City state
 * is worked out from the stored type and a level unlock setting. It also sends the
 * create-outer-city request and checks whether its resource and item costs are met.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;
using common;

// ------------------------------------------------------------------ //
// Proxy
// ------------------------------------------------------------------ //

public class OuterCityProxy : Proxy
{
    /// <summary>
    /// 最大附属城数量
    /// </summary>
    public const int MaxOuterCityNum = 4;

    public OuterCityProxy() { }

    /// <summary>
    /// LockedUnCreated has the same value as Lock.
    /// </summary>
    public enum OuterCityState
    {
        Lock,
        UnlockUnCreated,
        Created,
        LockedUnCreated = Lock
    }
    
    #region Interface Methods

    public override void DoInit()
    {
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }

    #endregion Interface Methods

    #region Network Handlers

    public void RegisterNetworkHandlers()
    {
    }

    public void UnRegisterNetworkHandlers()
    {
    }

    /// <summary>
    /// The request carries the main city's id together with the chosen position and type.
    /// </summary>
    public void RequestCreateOuterCity(int citypos, SatelliteCityType cityType, SocketMgr.SuccessCallback cb)
    {
        RqBuildSatelliteCity rq = RequestVO.Create<RqBuildSatelliteCity>();
        rq.cityId = App.ProxyMgr.CityProxy.city.id;
        rq.satelliteCityPos = citypos;
        rq.satelliteCityType = cityType;

        App.SocketMgr.SendProto(RequestId.H_POST_BUILD_SATELLITE_CITY, rq.rqData.seqNum, rq, true, cb);
    }

    #endregion Network Handlers

    #region Local Interface Methods

    public int SlotIDToCityIndex(uint slotID)
    {
        // Example: slot 20305 gives city index 2, type 3 and build index 5. Any slot below 10000
        // gives index 0.
        return (int)slotID / 10000;
    }

    public int SlotIDToCityType(uint slotID)
    {
        return (int)slotID % 10000 / 100;
    }
    
    public int SlotIDToBuildIndex(uint slotID)
    {
        return (int)slotID % 100;
    }

    public uint CityIndexTypeAndBuildIndexToSlotID(int cityIndex, int buildIndex)
    {
        int cityType = (int)GetCityType(cityIndex);
        // The type is looked up from current city data rather than passed in, so the id matches
        // the city's present type.
        return (uint)(cityIndex * 10000 + cityType * 100 + buildIndex);
    }

    public Dictionary<uint, Building> GetBuildingsByOuterCityIndex(int index)
    {
        int cityType = (int)GetCityType(index);
        Dictionary<uint, Building> buildings = new Dictionary<uint, Building>();
        Dictionary<uint, Building> rawBuildings = App.ProxyMgr.CityProxy.bdlist;
        foreach (var pair in rawBuildings)
        {
            // buildIndex is computed but not used in the filter.
            int cityIndex = SlotIDToCityIndex(pair.Value.slot);
            int ct = SlotIDToCityType(pair.Value.slot);
            int buildIndex = SlotIDToBuildIndex(pair.Value.slot);
            // A building must match both the index and the city's current type.
            if (cityIndex == index && ct == cityType)
            {
                buildings.Add(pair.Key, pair.Value);
            }
        }

        return buildings;
    }

    public Building GetBuildingByOuterCityIndexAndName(int index, string name)
    {
        var buildings = GetBuildingsByOuterCityIndex(index);
        foreach (var pair in buildings)
        {
            // Returns the first match in dictionary order, or null when no building has that name.
            if (pair.Value.name.Equals(name))
            {
                return pair.Value;
            }
        }

        return null;
    }

    public SatelliteCityType GetCityType(int cityIndex)
    {
        // City indices start at 1, so index 1 reads satelliteCities[0]. An index of 0 throws.
        SatelliteCity cityData = App.ProxyMgr.CityProxy.city.satelliteCities[cityIndex - 1];
        return cityData.satelliteCityType;
    }

    public OuterCityState GetOuterCityState(int index)
    {
        int type = (int)GetCityType(index);
        // A stored type of 0 means the city has not been created. Any other value counts as
        // Created.
        if (type != 0)
        {
            return OuterCityState.Created;
        }
        // The unlock setting key adds the index, so index 2 reads "secondary_city2". Reaching its
        // player level unlocks creation.
        GDSKit.function_unlock func = GDSKit.function_unlock.GetInstance("secondary_city" + index);
        if ((long)App.ProxyMgr.PlayerProxy.player.level >= func.player_level) 
        {
            return OuterCityState.UnlockUnCreated;
        }
        return OuterCityState.Lock;
    }

    #endregion Local Interface Methods

	#region static methods
    public static bool IsSlotInOuterCity(uint slotID)
    {
        // Main city slots are below 10000, and outer city slots start at index 1 times 10000.
        return slotID >= 10000;
    }

    public static JobVO.JobType GetSlotJobType(uint slotID)
    {
        return IsSlotInOuterCity(slotID) ? JobVO.JobType.SatelliteCityBuilding : JobVO.JobType.CityBuilding;
    }

    public bool IsSlotInMainCity(uint slotID)
    {
        return slotID < 10000;
    }
    public bool IsBuildNameInOuterCity(string name)
    {
        return name.StartsWith("secondary_");
    }

    public bool IsHaveEnoughToCreateOuterCity(int cityIndex)
    {
        GDSKit.secondary_city city = GDSKit.secondary_city.GetInstance(cityIndex);
        bool isSlyverEnough = App.ProxyMgr.CityProxy.city.silver >= (ulong)city.need_silver;
        bool isFoodEnough = App.ProxyMgr.CityProxy.city.food >= (ulong)city.need_food;
        bool isWoodEnough = App.ProxyMgr.CityProxy.city.wood >= (ulong)city.need_wood;
        bool isItemEnough = true;
        // Only the first required item entry is checked. No entries means the item check passes.
        if (city.need_item.Length > 0)
        {
            GDSKit.item item = GDSKit.item.GetInstance(city.need_item[0].name);
            isItemEnough = App.ProxyMgr.PlayerItemProxy.GetItemCount(item.item_name) >= city.need_item[0].num;
        }

        return isSlyverEnough && isFoodEnough && isWoodEnough && isItemEnough;
    }
	#endregion
}
