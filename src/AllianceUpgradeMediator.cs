/*
 * Drives the alliance upgrade dialog: on open it wires confirm and cancel and passes the required
 * gold, the alliance's current gold and the required seconds to View.Init. Confirm sends DoUpgrade
 * with no callback and closes the dialog, and cancel only closes it.
 */
using System;
using UnityEngine;

public class AllianceUpgradeMediator : Mediator<AllianceUpgradeDialog>
{
	public AllianceUpgradeMediator() : base() { }
	
	public override void OnOpen(object param)
	{	
        View.hdlBtnConfirmClicked = new System.Action(OnConfirm);
        View.hdlBtnCancelClicked = new System.Action(OnCancel);

        UInt64 needGold = (UInt64)App.ProxyMgr.AllianceProxy.GetUpgradeNeedGold();
        UInt64 currentgold = App.ProxyMgr.AllianceProxy.allianceInfo.gold;
        int time = App.ProxyMgr.AllianceProxy.GetUpgradeNeedSecond();

        View.Init(needGold, currentgold, time);
	}
	
	private void OnCancel()
	{
		App.GUIMgr.CloseDialog(GUIDialogId.AllianceUpgrade);
	}
	
	private void OnConfirm()
	{
        App.ProxyMgr.AllianceProxy.DoUpgrade(null);
        App.GUIMgr.CloseDialog(GUIDialogId.AllianceUpgrade);
	}
}
