/*
 * Spawns pooled HUD widgets for city buildings and gives each one its init argument and draw
 * depth. Each widget is parented under HUDRoot and kept in a list, so later calls can broadcast
 * dragging state, position sync and data refresh to all of them. Every building HUD gets
 * CityBuildingPosProvider as its positioning callback, which maps a building's world point through
 * the city camera onto the GUI camera. ClearAllBuildingHUD undoes all distributions at once,
 * cleaning up each HUD and returning it to the pool under the prefab name it was spawned from.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDView : MonoBehaviour {
	public GameObject pfbBuildingNameHUD;
	public GameObject pfbBuildingClusterNameHUD;
	public GameObject pfbIdleGeneralHUD;
	public GameObject pfbMilitaryRosterHUD;
	public GameObject pfbTournamentHUD;
	public GameObject pfbLuckyDrawHUD;
	public GameObject pfbOuterCityEntranceHUD;

	public GameObject HUDRoot;
	
	/// <summary>
	/// Parallel to pfbNames: index i of both lists describes the same spawned HUD, and
	/// ClearAllBuildingHUD relies on this to recycle each object under its own prefab name.
	/// </summary>
	List<HUD> hudList = new List<HUD>();
	List<string> pfbNames = new List<string> ();

	/// <summary>
	/// Projects a building's world position to the screen with the inner city camera, or with the
	/// outer city camera when the inner one is unset. It shifts the point by screenOffset in
	/// pixels, then maps it back into the world space of the GUI camera, where the HUDs live.
	/// </summary>
	Vector3 CityBuildingPosProvider(Vector3 bldWorldPos, Vector2 screenOffset)
	{
		Camera cam = null;
		if (CityView.Current.CityCamera != null)
		{
			cam = CityView.Current.CityCamera;
		}else if(OuterCityView.Current.CityCamera != null){
			cam = OuterCityView.Current.CityCamera;
		}
		Vector2 screenPt = cam.WorldToScreenPoint(bldWorldPos);
		screenPt += screenOffset;
		return App.GUIMgr.currentCamera.cachedCamera.ScreenToWorldPoint(screenPt);
	}
	
	//distributes needed huds
	//-------------------------
	HUD AddHUD(GameObject pfb, object param, int depth) {
		// Init and SetDepth run before the HUD is parented, and both lists are appended together
		// so their indices stay aligned.
		HUD hud = App.GameObjectPool.SpawnGo(pfb).GetComponent<HUD>();
		hud.Init(param);
		
		hud.SetDepth(depth);
		hudList.Add(hud);
		pfbNames.Add (pfb.name);
		
		Utils.AddChildAndReset(HUDRoot, hud.gameObject);
		
		return hud;
	}
	
	public HUD DistributeBuildingNameHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0) {
		BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
		arg.cbs = cbs;
		arg.screenOffset = screenOffset;
		// Only the name HUD mounts on the level board; every other single-building HUD below uses
		// SPECIFIED_MOUNT_POINT.
		arg.preferedMount = BuildingSingleHUD.PreferedMount.LEVEL_BOARD;
		arg.provider = CityBuildingPosProvider;
		return AddHUD( pfbBuildingNameHUD, arg, depth );
	}
	
	public HUD DistriubuteIdleGeneralHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0) {
		BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
		arg.cbs = cbs;
		arg.screenOffset = screenOffset;
		arg.preferedMount = BuildingSingleHUD.PreferedMount.SPECIFIED_MOUNT_POINT;
		arg.provider = CityBuildingPosProvider;
		return AddHUD( pfbIdleGeneralHUD, arg, depth );
	}

    public HUD DistriubuteLuckDrawHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0)
    {
        BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
        arg.cbs = cbs;
        arg.screenOffset = screenOffset;
        arg.preferedMount = BuildingSingleHUD.PreferedMount.SPECIFIED_MOUNT_POINT;
        arg.provider = CityBuildingPosProvider;
        return AddHUD(pfbLuckyDrawHUD, arg, depth);
    }

    public HUD DistriubuteOuterCityEntranceHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0)
    {
        BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
        arg.cbs = cbs;
        arg.screenOffset = screenOffset;
        arg.preferedMount = BuildingSingleHUD.PreferedMount.SPECIFIED_MOUNT_POINT;
        arg.provider = CityBuildingPosProvider;
        return AddHUD(pfbOuterCityEntranceHUD, arg, depth);
    }
    
	public HUD DistriubuteMilitaryRosterHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0) {
		BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
		arg.cbs = cbs;
		arg.screenOffset = screenOffset;
		arg.preferedMount = BuildingSingleHUD.PreferedMount.SPECIFIED_MOUNT_POINT;
		arg.provider = CityBuildingPosProvider;
		return AddHUD( pfbMilitaryRosterHUD, arg, depth );
	}
	
	public HUD DistributeTournamentHUD(CityBuildingSlot cbs, Vector2 screenOffset, int depth = 0){
		BuildingSingleHUD.Arg arg = new BuildingSingleHUD.Arg();
		arg.cbs = cbs;
		arg.screenOffset = screenOffset;
		arg.preferedMount = BuildingSingleHUD.PreferedMount.SPECIFIED_MOUNT_POINT;
		arg.provider = CityBuildingPosProvider;
		return AddHUD( pfbTournamentHUD, arg, depth );
	}
	
	/// <summary>
	/// Takes a list of slots instead of one, and builds a BuildingClusterHUD argument that carries
	/// no mount preference.
	/// </summary>
	public HUD DistriubuteNameClusterHUD(List<CityBuildingSlot> cbsList, Vector2 screenOffset, int depth = 0) {
		BuildingClusterHUD.Arg arg = new BuildingClusterHUD.Arg();
		arg.cbsList = cbsList;
		arg.screenOffset = screenOffset;
		arg.provider = CityBuildingPosProvider;
		return AddHUD( pfbBuildingClusterNameHUD, arg, depth );
	}
	
	public void SetDragging(bool isDragging) {
		foreach( HUD hud in hudList ) {
			hud.SetDragging( isDragging );
		}
	}
	
	public void ClearAllBuildingHUD() {
		// Cleanup runs before recycling, and both lists are emptied only after the loop, because
		// the loop reads pfbNames by the same index.
		for( int i = 0; i < hudList.Count; i++ ) {
			HUD hud = hudList[i];
			hud.Cleanup();
			App.GameObjectPool.RecycleGo( pfbNames[i], hud.gameObject );
		}
		hudList.Clear();
		pfbNames.Clear ();
	}
	
	public void UpdateHUDPos() {
		foreach( HUD hud in hudList ) {
			hud.SyncPosition ();
		}
	}
	
	public void UpdateHUDData() {
		foreach( HUD hud in hudList ) {
			hud.UpdateSelf();
		}
	}
}
