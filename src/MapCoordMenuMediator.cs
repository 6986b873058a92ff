/*
 * Shows the coordinate menu only in the map scene, refreshing it on register, on scene switches
 * and on map moves. Clicking search opens the map-locate dialog at the current coordinate.
 */
using UnityEngine;
using EventKit;

public class MapCoordMenuMediator : Mediator <MapCoordMenu>
{
	public override void OnRegister () 
	{
		base.OnRegister ();

		View.hdlBtnSearchClicked = OnBtnSearchClicked;

		AddListener (EventId.SceneSwitched, OnSceneSwitched);
		AddListener (EventId.MapViewMoved, OnMapViewMoved);

		Refresh ();
	}

	void OnMapViewMoved (object param)
	{
		Refresh ();
	}

	void OnSceneSwitched (object param)
	{
		Refresh ();
	}

	void OnBtnSearchClicked ()
	{
		App.GUIMgr.OpenDialog (GUIDialogId.MapLocate, MapView.Current.At);
	}

	void Refresh ()
	{
		if (App.SceneMgr.IsInMapScene)
		{
			View.SetActive (true);
			// Without a current map view the labels keep their earlier values.
			if (MapView.Current != null)
				View.SetData (MapView.Current.At);
		}
		else
		{
			View.SetActive (false);
		}
	}
}
