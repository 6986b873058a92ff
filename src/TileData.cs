/*
 * Holds the map objects that may sit on one tile and computes gather progress for a resource tile
 * from its owner's march data, returning zeros when the tile has no resource, no owner or no
 * matching resource_tile row.
 */
using System;
using UnityEngine;

public class TileData
{
    public proto_structs.MapCity cityData;
	public proto_structs.MapResource resourceData;
	public proto_structs.MapBuff mapBuffData;
	public proto_structs.MapCityWarCapital captialData;
    
    public TileData()
    {
    }

    public void GetResourceGatherInfo(out uint remainValue, out uint curValue, out uint maxValue, out int remainTime)
    {
        remainValue = 0;
        curValue = 0;
        remainTime = 0;
        maxValue = 0;

        if (resourceData == null)
        {
            return;
        }

        if (resourceData.owner == null)
        {
            return;
        }

        var tile = GDSKit.resource_tile.GetInstance(MapProxy.getMapResourceKey(resourceData.resourceType), Convert.ToInt32(resourceData.resourceLevel));
        if (tile == null)
        {
            return;
        }

        // Gather rate applied per elapsed second, raised by the owner's gather-speed effect;
        // collect_speed 600 with effect 0.5 gives 15.
        var val = (float)(tile.collect_speed / 60f * (1.0 + (double)resourceData.owner.gatherSpeedEffect));
        //单次最大采集的值
        var remainedResourceLoad = resourceData.resourceRemain > resourceData.owner.marchTeamLoad ? resourceData.owner.marchTeamLoad : resourceData.resourceRemain;
        // Load for this march: the smaller of the remaining resource and the team load, minus
        // startTaken, floored at 0; 5000, 3000 and 300 give 2700.
        remainedResourceLoad = remainedResourceLoad > (uint)resourceData.owner.startTaken ? remainedResourceLoad - (uint)resourceData.owner.startTaken : 0;
        //每次行军采集该资源需要采集的时间长度
        var singleRemainTime = (int)Math.Ceiling((float)remainedResourceLoad/ val);

        
        float timeDuration = App.ProxyMgr.ApplicationProxy.DurationSince(resourceData.owner.takenAt);
        var secondsSince = (int)App.ProxyMgr.ApplicationProxy.SecondsSince(resourceData.owner.takenAt);
        // Continuing the example, 2700 / 15 = 180 seconds in total, and 60 seconds elapsed leave
        // 120.
        remainTime = singleRemainTime > secondsSince ? singleRemainTime - secondsSince : 0;
        var curPickedResource = (uint)Mathf.CeilToInt(val * timeDuration);
        
        //如果采集已超过每次操作的最大值 就设置为最大值
        curPickedResource = curPickedResource > remainedResourceLoad ? remainedResourceLoad : curPickedResource;
        // After 60 seconds, 900 has been gathered (capped at the load), leaving 4100 on the tile.
        remainValue = (uint)(resourceData.resourceRemain < curPickedResource ? 0 : resourceData.resourceRemain - curPickedResource);

        // Current and maximum both include the amount already taken at the start: 1200 of 3000 in
        // the example.
        curValue = curPickedResource + (uint)resourceData.owner.startTaken;
        maxValue = remainedResourceLoad + (uint) resourceData.owner.startTaken;
    }
}
