/*
 * Connects DailyActivityDialog to events. Quest updates refresh the visible sub view, heartbeats
 * go to the dialog, and changes on either tab toggle switch the visible tab.
 */
using EventKit;
using UnityEngine;
using proto_structs;
using GDSKit;

public class DailyActivityMediator : Mediator<DailyActivityDialog>
{
	public override void OnRegister()
	{
		base.OnRegister();

		AddListener(EventId.DailyActivityQuestUpdate, OnUpdateActivityInfo);
		AddListener(EventId.HeartBeat, (param)=>{this.View.HeartBeatUpdate();});
		View.RegisterEvent();
		EventDelegate.Add(View.tglactive.onChange,OnToggleChange);
		EventDelegate.Add(View.tglquest.onChange,OnToggleChange);
	}

	public override void OnOpen(object param)
	{
		base.OnOpen(param);

		// A parameter that is not a string becomes null, so the dialog falls back to the activity
		// tab.
		string type = param as string;

		View.InitAllSubView(type);
	}

	public void OnUpdateActivityInfo(object obj)
	{
		View.UpdateSubView();
	}

	public void OnToggleChange()
	{
		this.View.OnToggleChange();
	}

}
