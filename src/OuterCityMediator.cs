/*
 * Keeps an outer city scene's buildings in step with proxy data. OnRegister wires game events to
 * rebuilds, camera and gesture commands, and collect animations, then creates the building manager
 * and interactive layer. OnOpen sets which outer city is shown and loads its buildings. Rebuilds
 * that arrive while the manager is still loading are held back by one flag and replayed once when
 * CityBuildingLoaded fires.
 */
using System.Collections.Generic;

using EventKit;
using proto_structs;

public class OuterCityMediator : Mediator<OuterCityView>
{
    /// <summary>
    /// Set when a refresh was asked for during loading. Several requests in that time collapse into
    /// one replay.
    /// </summary>
    private bool mHasRefreshBuilding = false;

    public OuterCityMediator()
    {
        
    }

    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.BuildingListReceived, OnLoadBuildingList);

        AddListener(EventId.OneJobAdded, UpdateJob);
        AddListener(EventId.OneJobUpdated, UpdateJob);
        AddListener(EventId.OneBuildTrainTransportResearchJobRemoved, UpdateJob);

        AddListener(EventId.HeartBeat, OnHeartBeat);

        AddListener(EventId.CityBuildingLoaded, OnLoadBuildingFinish);

        // The payload types must match these casts: a uint slot, an int slot, a bool, and a Tupple
        // of position and float.
        AddListener(EventId.CityViewInteractiveFocusToSlot, delegate(object param)
        {
            View.GetInteractive().FocusToSlot((uint)param);
        });

        AddListener(EventId.CityViewInteractiveClickTheSlot, delegate(object param)
                {
                    View.GetInteractive().ClickTheSlot((int)param);
                });

        AddListener(EventId.CityViewInteractiveGestureEnabled, delegate(object param)
        {
            View.GetInteractive().GestureEnabled = (bool)param;
        });

        AddListener(EventId.CityViewInteractiveTweenCameraTo, delegate(object param)
        {
            Tupple<UnityEngine.Vector3, float> p = (Tupple<UnityEngine.Vector3, float>)param;
            View.GetInteractive().TweenCameraTo(p.Item1, p.Item2);
        });

        AddListener(EventId.CollectResources, (param) =>
        {
            // The int payload is cast to CityProxy.ResType.
            View.buildingManager.PlayCollectAnimation((CityProxy.ResType)((int)param));
        });
        AddListener(EventId.SyncCollectAnimationPos, (param) =>
        {
            View.buildingManager.SyncCollectAnimationPos();
        });
        
        // The order matters: the interactive layer is built with buildingManager, which must
        // already exist.
        View.InitBuildingManager();
        View.InitInteractive();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        // Sets the outer city index before the building list is read, because both the building
        // filter and the patrol path depend on it.
        View.outerCityIndex =(int)param;

        InitBuildingList();
        
    }

    public override void OnRemove()
    {
        // Child mediators are removed before base teardown.
        View.buildingManager.RemoveChildrenMediators();

        base.OnRemove();
    }

    private void InitBuildingList()
    {
        // A boxed true is non-null, so this counts as the init load.
        OnLoadBuildingList(true);
    }

    private void RefreshBuilding(bool init)
    {
        // While a load is running, the refresh is deferred to OnLoadBuildingFinish. An init load
        // at that time trips the assert.
        if (View.buildingManager.LoadingBuilding)
        {
            mHasRefreshBuilding = true;
            Utils.Assert(!init, "Building init when loadingbuilding");
            return;
        }

        List<JobVO> jobs = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.SatelliteCityBuilding);
        Dictionary<uint, JobVO> jobDict = new Dictionary<uint, JobVO>();
        foreach (var job in jobs)
        {
            // Jobs are keyed by slot id. Dictionary.Add throws if two jobs share a slot.
            jobDict.Add(job.GetSlotId(), job);
        }
        Dictionary<uint, Building> bdlist = App.ProxyMgr.OuterCityProxy.GetBuildingsByOuterCityIndex(View.outerCityIndex);
        View.buildingManager.LoadBuildingList(bdlist, jobDict, init);
        View.UpdatePatrolPath();
    }



    private void OnLoadBuildingList(object par)
    {
        // Any non-null event payload is treated as an init load.
        RefreshBuilding(par != null);
    }

    private void OnLoadBuildingFinish(object par)
    {
        if (mHasRefreshBuilding)
        {
            mHasRefreshBuilding = false;
            RefreshBuilding(false);
        }
    }

    private void UpdateJob(object par)
    {
        RefreshBuilding(false);
    }

    private void OnHeartBeat(object param)
    {
        View.buildingManager.UpdateUpgradableFlag();
    }
}
