/*
 * Connects the city view to game events. Building list, player and job events all lead into
 * RefreshBuilding, which merges main city buildings, static buildings and building jobs and hands
 * them to the view's building manager. Wall, battle and heartbeat events adjust wall visuals and
 * upgrade flags. Other events forward slot focus, slot clicks, gesture toggling, camera tweens and
 * collect animations to the view. A refresh requested while buildings are still loading is
 * recorded and replayed once CityBuildingLoaded arrives.
 */
using System.Collections.Generic;

public class CityMediator : Mediator<CityView> {

    /// <summary>
    /// Set when a refresh arrives during a building load; OnLoadBuildingFinish clears it and runs
    /// one deferred refresh, so several requests during one load collapse into one.
    /// </summary>
    private bool mHasRefreshBuilding;

    public override void OnRegister() {
        base.OnRegister();

        AddListener(EventId.BuildingListReceived, OnLoadBuildingList);
        AddListener(EventId.PlayerUpdate, OnLoadBuildingList);

        AddListener(EventId.DefenceWallDamaged, OnDefenceWallDamaged);

        AddListener(EventId.OneJobAdded, UpdateJob);
        AddListener(EventId.OneJobUpdated, UpdateJob);
        AddListener(EventId.OneBuildTrainTransportResearchJobRemoved, UpdateJob);

        AddListener(EventId.SelfCityBattleStarted, OnCityBattleStarted);
        AddListener(EventId.SelfCityBattleEnded, OnCityBattleEnded);

        AddListener(EventId.DefenceWallCollapsed, OnDefenceWallCollapsed);
        AddListener(EventId.DefenceWallRecovered, OnDefenceWallRecovered);

        AddListener(EventId.HeartBeat, OnHeartBeat);

        AddListener(EventId.CityBuildingLoaded, OnLoadBuildingFinish);

        AddListener(EventId.CityViewInteractiveFocusToSlot, (param) =>
        {
            // The payload is unboxed with a direct cast, so this event must carry a boxed uint and
            // the click event a boxed int; any other boxed type throws.
            uint slot = (uint)param;
            View.GetInteractive().FocusToSlot(slot);
        });

        AddListener(EventId.CityViewInteractiveClickTheSlot, (param) =>
        {
            int slot = (int)param;
            View.GetInteractive().ClickTheSlot(slot);
        });

        AddListener(EventId.CityViewInteractiveGestureEnabled, (param) =>
        {
            bool enabled = (bool)param;
            View.GetInteractive().GestureEnabled = enabled;
        });

        AddListener(EventId.CityViewInteractiveTweenCameraTo, (param) =>
        {
            var info = ((Tupple<UnityEngine.Vector3, float>)param);
            View.GetInteractive().TweenCameraTo(info.Item1, info.Item2);
        });

        AddListener(EventId.CollectResources, (param) =>
        {
            View.buildingManager.PlayCollectAnimation((CityProxy.ResType)(int)param);
        });
        AddListener(EventId.SyncCollectAnimationPos, (param) =>
        {
            View.buildingManager.SyncCollectAnimationPos();
        });
       
        // The building manager and interactive layer are set up before the first load, because
        // InitBuildingList uses View.buildingManager right away.
        View.InitBuildingManager();
        View.InitInteractive();
        InitBuildingList();
    }

    public override void OnRemove() {
        View.buildingManager.RemoveChildrenMediators();
        base.OnRemove();
    }

    void InitBuildingList() {
        OnLoadBuildingList(true);
    } 

    void RefreshBuilding(bool init) {
        if (View.buildingManager.LoadingBuilding) {
            mHasRefreshBuilding = true;
            // A deferred refresh is always replayed with init false, so an initial load is not
            // expected while a load is running.
            Utils.Assert(init == false, "Building init when loadingbuilding");
            return;
        }
        // Jobs are keyed by slot id so the building manager can pair each slot with its job;
        // Dictionary.Add throws if two building jobs report the same slot.
        var infIntWithJob = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Building);
        Dictionary<uint, JobVO> jobIntWithJob = new Dictionary<uint, JobVO>();
        foreach (var oneJob in infIntWithJob) {
            jobIntWithJob.Add(oneJob.GetSlotId(), oneJob);
        }

        Dictionary<uint, proto_structs.Building> infList = new Dictionary<uint, proto_structs.Building>();
        var mainCityBuildingList = App.ProxyMgr.CityProxy.bdlist;
        foreach (var keyValue in mainCityBuildingList) {
            // Slots that belong to outer cities are skipped, so only main city buildings reach
            // this view.
            if (OuterCityProxy.IsSlotInOuterCity(keyValue.Key))
            {
                continue;
            }
            infList.Add(keyValue.Key, keyValue.Value);
        }

        // Static buildings go in with the same Add call, so their keys must not overlap any main
        // city slot.
        var staticBuildings = BuildingManager.GetStaticBuildings();
        foreach (var keyValue in staticBuildings)
        {
            infList.Add(keyValue.Key, keyValue.Value);
        }
        View.buildingManager.LoadBuildingList(infList, jobIntWithJob, init);

        // Re-checks the fortress base after each reload so a fortress level change switches the
        // base model.
        if (CityBgMgr.Current != null) {
            CityBgMgr.Current.ConfigFortressBaseWithLevel();
        }
    }

    /// begin refresh  building
    void OnLoadBuildingList(object par) {
        // Any non-null payload counts as an initial load, as with InitBuildingList passing true;
        // only a null payload gives a plain refresh.
        RefreshBuilding(par != null);
    }

    void OnLoadBuildingFinish(object par) {
        if (mHasRefreshBuilding) {
            mHasRefreshBuilding = false;
            RefreshBuilding(false);
        }
    }

    void OnDefenceWallDamaged(object par) {
        float[] percentArr = par as float[];
        View.buildingManager.SetWallDamage(percentArr);
    }

    void OnDefenceWallCollapsed(object par) {
        bool broken = (bool)par;
        View.buildingManager.SetWallCollapsed(true, broken);
        // The collapse sound plays only when the payload is true; the wall is marked collapsed
        // either way.
        if (broken) {
            App.SoundMgr.Play("se_battle_wallcollapsed");
        }
    }

    void OnDefenceWallRecovered(object par) {
        View.buildingManager.SetWallCollapsed(false, false);
    }

    void OnCityBattleStarted(object param) {
        View.SetBattling(true);
    }

    void OnCityBattleEnded(object param) {
        // An all-zero five-entry array resets the wall damage display when a battle ends, before
        // the wall is marked standing again and buildings reload.
        float[] percentArr = new float[5];
        View.buildingManager.SetWallDamage(percentArr);
        View.buildingManager.SetWallCollapsed(false, true);
        View.SetBattling(false);

        RefreshBuilding(false);
    }

    void UpdateJob(object par) {
        RefreshBuilding(false);
    }

    void OnHeartBeat(object param) {
        View.buildingManager.UpdateUpgradableFlag();
    }
}
