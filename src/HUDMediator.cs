/*
 * Drives the building HUDs of the city and outer-city scenes from scene events. On load it asks
 * the view to create name, cluster and feature HUDs, on exit it clears them, and while the scene
 * is marked ready it refreshes HUD data every frame. Drag begin and end toggle the dragging
 * display, and camera changes reposition the HUDs. isCitySceneReady is set at the end of loading
 * and cleared on exit, and it gates both drag handling and the per-frame update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HUDMediator : Mediator<HUDView>
{
	/// <summary>
	/// Maps secondary-city building names to the key used for their display text. Locked variants
	/// share their unlocked key, and the economy and military variants each collapse to one key.
	/// </summary>
	private static readonly Dictionary<string, string> outerCityNameMap = new Dictionary<string, string> (){
		{"secondarycity_1", "secondarycity_1"},
		{"secondarycity_2", "secondarycity_2"},
		{"secondarycity_3", "secondarycity_3"},
		{"secondarycity_4", "secondarycity_4"},
        {"secondarycity_lock_1", "secondarycity_1"},
        {"secondarycity_lock_2", "secondarycity_2"},
        {"secondarycity_lock_3", "secondarycity_3"},
        {"secondarycity_lock_4", "secondarycity_4"},
		{"economy_secondarycity_1", "economy_secondary_city"},
		{"economy_secondarycity_2", "economy_secondary_city"},
		{"economy_secondarycity_3", "economy_secondary_city"},
		{"economy_secondarycity_4", "economy_secondary_city"},
		{"military_secondarycity_1", "military_secondary_city"},
		{"military_secondarycity_2", "military_secondary_city"},
		{"military_secondarycity_3", "military_secondary_city"},
		{"military_secondarycity_4", "military_secondary_city"}		
	};
	
	public static Vector2 screenOffset = new Vector2(0, 30);
	
	bool isCitySceneReady = false;
	bool isShowDraggingHUD = false;
	
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.SceneDragBegin, OnSceneDragBegin);
        AddListener(EventId.SceneDragEnd, OnSceneDragEnd);
		AddListener(EventId.CameraMgrInteractiveHandled, OnCameraDirty); // handles the dirty HUD because of pinch, pan etc
		AddListener(EventId.SceneLoaded, OnSceneLoaded);
		AddListener(EventId.SceneWillExit, onSceneWillExit);
		AddListener(EventId.UpdateOutCityBuildingHUD, onRefreshOutCityBuildingHUD);
    }
	
	public void OnSceneDragBegin(object param)
	{
		if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInOuterCityScene)		
		{		
			if (isCitySceneReady)
			{
				// A drag begin must not repeat before a drag end; the flag records that the
				// dragging HUDs are shown.
				Utils.Assert(! isShowDraggingHUD, string.Empty);
				View.SetDragging(true);
				View.UpdateHUDPos();
				isShowDraggingHUD = true;
			}
		}
	}
	
	public void OnCameraDirty(object param)
	{
		if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInOuterCityScene)		
		{		
			View.UpdateHUDPos();
		}
	}
	
	public void OnSceneDragEnd(object param)
	{
		if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInOuterCityScene)		
		{		
			isShowDraggingHUD = false;
			View.SetDragging(false);
		}
	}

	// 分派建筑头顶 HUD 的任务
	public void OnSceneLoaded(object param) 
	{
		SceneId sceneId = (SceneId)(int)param;
		if (sceneId == SceneId.scn_city) {
			Utils.AssertNotNull(CityView.Current);
			Dictionary<uint, CityBuilding>.ValueCollection values = CityView.Current.buildingManager.BuildingGameObjects;
			
			// Groups slots by building name and skips buildings whose function is reported as not
			// yet available. A name held by one building gets per-building HUDs, while a repeated
			// name gets one cluster HUD.
			Dictionary<string, List<CityBuildingSlot>> set = new Dictionary<string, List<CityBuildingSlot>>();
			foreach (CityBuilding building in values) {
                if (AppEnv.BuildingFunctionNotAviYet(building.building.name)) {
                    continue;
                }
                
				if (! (set.ContainsKey(building.building.name))) {
					List<CityBuildingSlot> cbsList = new List<CityBuildingSlot>();
					cbsList.Add(building.slot);
					set.Add(building.building.name, cbsList);
				}
				else {
					set[building.building.name].Add(building.slot);
				}
			}
			
			foreach(KeyValuePair<string, List<CityBuildingSlot>> pair in set) {
				List<CityBuildingSlot> cbsList = pair.Value;
				Utils.Assert(cbsList.Count > 0, string.Empty);
				if (cbsList.Count == 1) {
					string name = pair.Key;
					
					if (name == "troopflag") {
						View.DistriubuteMilitaryRosterHUD(cbsList[0], screenOffset);					
					}
					
					if (name == "eventcenter") {
						View.DistributeTournamentHUD(cbsList[0], screenOffset);
					}
					
					if (name == "gacha") {
						View.DistriubuteLuckDrawHUD(cbsList[0], new Vector2(0, 0));
					}
					
					// The last character of the name is the city index, so secondarycity_lock_2
					// gives 2 and is displayed as secondarycity_2. The entrance HUD appears only
					// for a valid city type, and a name absent from outerCityNameMap throws on the
					// lookup.
					if (name.Contains("secondarycity")) {
                        int cityIndex = 1;
                        int.TryParse(name.Substring(name.Length - 1), out cityIndex);
                        proto_structs.SatelliteCityType type = App.ProxyMgr.OuterCityProxy.GetCityType(cityIndex);
                        if (type != proto_structs.SatelliteCityType.SCT_INVALID) {
                            View.DistriubuteOuterCityEntranceHUD(cbsList[0], new Vector2(0, 0));
                        }
						name = outerCityNameMap[name];
					}
					
					// Every single-building name, including those given a feature HUD above, also
					// gets a name HUD with the localized building.<name>.name text.
					HUD hud = View.DistributeBuildingNameHUD(cbsList[0], screenOffset);
					hud.SetData(DI18n.T("building." + name + ".name"));
				}
				else {
					HUD hud = View.DistriubuteNameClusterHUD(cbsList, screenOffset);
					hud.SetData(DI18n.T("building." + pair.Key + ".name"));
					
				}
			}
			
			// HUDs start in the non-dragging state before the scene is marked ready.
			View.SetDragging(false);
			isCitySceneReady = true;
		}
		else if (sceneId == SceneId.scn_outer_city) {
            setOutCityBuildingHUD();
			View.SetDragging(false);
			isCitySceneReady = true;
		}
	}
    
    private void setOutCityBuildingHUD() {
        Utils.AssertNotNull(OuterCityView.Current);
        Dictionary<uint, proto_structs.Building> buildings = App.ProxyMgr.OuterCityProxy.GetBuildingsByOuterCityIndex(OuterCityView.Current.outerCityIndex);
			
        foreach(KeyValuePair<uint, proto_structs.Building> building in buildings) {
            // A name HUD is created for each building of the current outer city and placed on the
            // slot keyed by that building's id.
            HUD hud = View.DistributeBuildingNameHUD(OuterCityView.Current.GetSlot(building.Key), screenOffset);
            hud.SetData(DI18n.T("building." + building.Value.name + ".name"));
        }
    }
    
    public void onRefreshOutCityBuildingHUD(object param) {
        // Clears every building HUD before rebuilding, so the outer-city set is not duplicated.
        View.ClearAllBuildingHUD();
        setOutCityBuildingHUD();
    }

	public void onSceneWillExit(object param)
	{
		SceneId sceneId = (SceneId)(int)param;
		if (sceneId == SceneId.scn_city) {
			// Leaving the scene mid-drag trips this assert. Clearing readiness first stops the
			// per-frame update and drag handling from touching the cleared HUDs.
			Utils.Assert(!isShowDraggingHUD, string.Empty);
			isCitySceneReady = false;
			View.ClearAllBuildingHUD();
		}
		else if (sceneId == SceneId.scn_outer_city) {
			Utils.Assert(!isShowDraggingHUD, string.Empty);
			isCitySceneReady = false;
			View.ClearAllBuildingHUD();
		}
	}
    
    void Update() {
        if (isCitySceneReady) {
            View.UpdateHUDData();
        }
    }
}
