/*
 * Connects the reinforcement dialog to MarchProxy. Opening it requests reinforce marches, and each
 * AllianceReinforceReceived event refills the list from MarchProxy.ReinforceTeams.
 */
using proto_structs;
using System.Collections.Generic;

public class ReinforceHallMediator : Mediator<ReinforceHallDialog>
{
	public override void OnRegister()
	{
		base.OnRegister();
		// The list view's callbacks are routed here, so recall and player actions go through the
		// proxies and the GUI manager.
		View.listView.hdlRepatriateBtnClicked = OnRepatriateBtnClicked;
		View.listView.hdlPlayerClicked = OnPlayerClicked;
		AddListener(EventId.AllianceReinforceReceived, OnReinforceTeamsRecived);
	}

	public override void OnOpen(object param)
	{
		base.OnOpen(param);
		App.ProxyMgr.MarchProxy.GetReinforceMarches();
	}
	
	private void OnReinforceTeamsRecived(object param)
	{
		List<RpReinforceTeam> reinforceTeams = App.ProxyMgr.MarchProxy.ReinforceTeams;
		View.SetData(reinforceTeams);
		// The list is filled first; the AllianceReinforce dialog is then closed when no teams
		// remain.
		if (reinforceTeams.Count == 0)
		{
			App.GUIMgr.CloseDialog(GUIDialogId.AllianceReinforce);
		}
	}

	private void OnRepatriateBtnClicked(string marchTeamId)
	{
		App.ProxyMgr.MarchTeamProxy.RecallMarchTeam(marchTeamId);
	}

	private void OnPlayerClicked(string playerId)
	{
		App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
	}
}
