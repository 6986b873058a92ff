/*
 * Map editor scene: Init puts the map view in edit mode, initializes map data, attaches the map
 * mediator, clears game modules, waits for the view, then posts MainChromeLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneMapEditor : Scene
{
	public SceneMapEditor() 
	{}
	public override SceneId Id { get { return SceneId.scn_mapeditor; } }

    public override void OnEntered(object param)
    {
        App.TaskMgr.Exec(Init());
    }

    public IEnumerator Init()
    {
        MapView.Current.EditMode = true;

        App.ProxyMgr.MapProxy.Init();
		App.Game.AttachMediator<MapMediator>(MapView.Current.gameObject, null);

		App.Game.ClearModules();

        yield return MapView.Current.Init();
        App.EventMgr.Post(EventId.MainChromeLoaded, null);
    }

    public override void OnWillExit()
    {
        // Exit clears marches and detaches the mediator but does not call the view's CleanUp.
        MapView.Current.ClearMarches();
        App.Game.RemoveMediator(MapView.Current.gameObject);
    }

    public override void OnBeginLoadPrefab()
    {
    }
}
