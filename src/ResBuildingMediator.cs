/*
 * On each heartbeat, updates a resource building's collect flag from the city proxy's collectable
 * amount and capacity for its slot.
 */
using System;
using UnityEngine;

using proto_structs;

/// <summary>
/// The building which is collectable.
/// </summary>
public class ResBuildingMediator : CityBuildingMediator
{
    #region Properties
    
    #endregion // Properties
    
    #region Public
    
    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.HeartBeat, OnHeartBeat);
    }
    
    public override void OnOpen(System.Object param)
    {
        base.OnOpen(param); 
    }

    #endregion // Public
    
    #region Private
    
    private void OnHeartBeat(System.Object param)
    {
        if (App.ProxyMgr.CityProxy.GetBuilding(slotId) == null)
        {
            Debug.LogError ("ResBuildingMediator   " + slotId + "  not find building");
            return;
        }
        int collectable = App.ProxyMgr.CityProxy.GetResCollectable(slotId);
        int capacity = App.ProxyMgr.CityProxy.GetCollectCapacity(slotId);
        // The flag appears only once at least 10 units can be collected. A slot without a building
        // logs an error and skips the update.
        View.SetResData(collectable, capacity, 10);

    }
    
    #endregion // Private
}
