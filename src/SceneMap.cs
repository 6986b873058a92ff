/*
 * Map scene: entering starts an Init task that attaches the map mediator, waits for the map view
 * to initialize, optionally focuses a march or a tile, then posts load and cloud events and
 * animates the camera height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneMap : Scene
{
	public SceneMap() 
	{}
	public override SceneId Id { get { return SceneId.scn_map; } }

    public class EnterArg
    {
        public enum Action
        {
            None,
            FocusOnMarch,
            FocusOnTile
        }
        public Action action;
        public string marchId;
        public Coord coord;
        public bool cloudUncoverPredict;
    }

    public override void OnEntered(object param)
    {
        // as gives null for any other param type, and Init then skips the focus step.
        EnterArg arg = param as EnterArg;
        App.TaskMgr.Exec(Init(arg));
        App.SoundMgr.PlayMapBgmAndRandomList();
    }

    public IEnumerator Init(SceneMap.EnterArg arg)
    {
        App.Game.AttachMediator<MapMediator>(MapView.Current.gameObject, null);
        yield return MapView.Current.Init();

		if (arg != null)
		{
			// Action.None matches no case and leaves the view where it is.
			switch (arg.action)
			{
			case SceneMap.EnterArg.Action.FocusOnMarch:
				MapView.Current.SetFocusMarch(arg.marchId);
				break;
			case SceneMap.EnterArg.Action.FocusOnTile:
				MapView.Current.MoveTo(arg.coord);
				break;
			}
		}

        App.EventMgr.Post( EventId.SceneLoaded, SceneId.scn_map );
        App.EventMgr.Post( EventId.MapViewUncoverCloud, null );
        yield return MapView.Current.CameraHeightMoveAnim(MapView.CameraHeightNormal, 0.2f, 60);
    }

	public override void OnWillExit()
	{
        MapView.Current.CleanUp();
        App.Game.RemoveMediator(MapView.Current.gameObject);
	}
}
