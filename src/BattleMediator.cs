/*
 * Keeps a BattleView in step with app events. Battle-data updates refresh the battle display and
 * the defence parade. March-team arrivals refresh only the parade. Camera interactions refresh the
 * UI.
 */
using UnityEngine;
using Newtonsoft.Json;
using proto_structs;
using common;
using EventKit;

public class BattleMediator : Mediator<BattleView>
{
	public BattleMediator()
	{
	}

	public override void OnRegister()
	{
		base.OnRegister();

		AddListener(EventId.BattleDataUpdated, OnBattleDataUpdated);
		AddListener(EventId.MarchTeamsReceived, OnMarchTeamUpdate);
		AddListener(EventId.CameraMgrInteractiveHandled, OnCameraAction);
	}

	private void OnBattleDataUpdated(object param)
	{
		View.OnBattleUpdated();
		View.UpdateDefenceParade();
	}

	private void OnMarchTeamUpdate(object param)
	{
		View.UpdateDefenceParade();
	}

	private void OnCameraAction(object param)
	{
		View.UpdateUI();
	}
}
