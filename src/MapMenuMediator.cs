/*
 * Keeps the map menu's button layout in step with scene switches and resets the UI animation flags
 * each time. It re-enables the scene-switch button once a scene has loaded.
 */
using UnityEngine;
using EventKit;

public class MapMenuMediator : Mediator <MapMenu>
{
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		AddListener (EventId.SceneLoaded, OnSceneLoaded);
		AddListener (EventId.SceneSwitched, OnSceneSwitched);
	}

	void OnSceneSwitched (object param)
	{
        Tupple<SceneId, object> tu = param as Tupple<SceneId, object>;
        View.SetState(tu);
		App.UIAnimMgr.ResetFlags ();
	}

	void OnSceneLoaded (object param)
	{
		View.EnableSwitchSceneButton ();
	}
}
