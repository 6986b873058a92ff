/*
 * Builds the tutorial for moving the city. It closes open menus and dialogs, loads the map around
 * the player's city if needed, and switches the map to Lod1. It then moves the camera to a fixed
 * point for the player's camp and guides a click on a random free camp tile. Menus are closed at
 * once when the steps are built, while everything else runs as queued steps.
 */
using System.Collections.Generic;
using proto_structs;

public class FTETriggerMiddleArea : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();

		App.GUIMgr.MainChrome.CloseEventMenu ();
		App.GUIMgr.MainChrome.CloseCityInfoView ();
		App.GUIMgr.CloseAllDialogs();

		// This is read from the player proxy, while the portrait key uses FTEUtils.campInt.
		// TriggerFTEStart fills both from the same player field.
		int campType = (int) App.ProxyMgr.PlayerProxy.player.campType;
		// A map-load step is queued only when the map scene is not already shown; otherwise the
		// steps below start directly on the current map.
		if(App.SceneMgr.IsInMapScene == false) {
			_steps.Add ( new FTEStepLoadMap( ()=> { return App.ProxyMgr.CityProxy.city.Coord(); } , false ) );
		}

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_FTE.move_city.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));

		_steps.Add (new FTEStepAction(()=>{
			MapView.Current.SwithToLod1();
		}));
		_steps.Add (new FTEStepWait(1));

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_FTE.move_city.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		
		_steps.Add (
			new FTEStepAction(()=>{
				Dictionary<CampType, Coord> lod1Cameras = new Dictionary<CampType, Coord>() {
					{CampType.CAMP_TYPE_N , new Coord(500, 850) },
					{CampType.CAMP_TYPE_W , new Coord(245, 540) },
					{CampType.CAMP_TYPE_E , new Coord(810, 560) },
					{CampType.CAMP_TYPE_S , new Coord(490, 200) }
				};
		
				// The indexer throws KeyNotFoundException if the camp is not one of the four keys
				// above.
				Coord cam = lod1Cameras[(CampType) campType];
				MapView.Current.GoTo(cam);
			})			
		);

		// The coordinate is picked once, while the steps are built. The camera move and the final
		// click both read it through coord_query, so they always target the same tile, and (0,0)
		// if no tile was found.
		Coord randomCoord = OfflineDataHooker.GetRandomMiddleAreaCoord(App.ProxyMgr.CityProxy.city.Coord());
		
		FTEStepLoadMap.EvtGetCoord  coord_query =()=>{
			return randomCoord;
		};
		var screenPoint = MapView.MapInfoHighlightPos;
		_steps.Add (new FTEStepScreenPointClick(screenPoint));
		_steps.Add (new FTEStepMapCameraMove(coord_query, 0.7f));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_FTE.move_city.step_3")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		// The final click cuts a hole in the mask at the tile and waits for an event before the
		// step ends.
		_steps.Add (new FTEStepMapCoordClick(coord_query, mask_hole:true, wait_event:true));

	}
}
