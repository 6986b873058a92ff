/*
 * Keeps the alliance help menu in step with the alliance proxy. Registration, alliance-help
 * updates and player updates each read the help count again and pass it to the view. A click on
 * the view's button sends the proxy's help request.
 */
using UnityEngine;

public class AllianceHelpMenuMediator : Mediator<AllianceHelpMenu> 
{
	public override void OnRegister()
    {
        base.OnRegister();
        
    	AddListener (EventId.AllianceHelpUpdated, OnAllianceHelpUpdated);
    	AddListener (EventId.PlayerUpdate, OnPlayerUpdate);
       
        View.hdlBtnAllianceClicked = OnBtnAllianceHelpClicked;

        Refresh();
    }

    void OnPlayerUpdate (object param)
    {
        Refresh();
    }

    void OnAllianceHelpUpdated (object param)
    {
        Refresh();
    }

    void OnBtnAllianceHelpClicked() {
        App.ProxyMgr.AllianceProxy.DoAllianceHelp();
    }

    void Refresh() {
        int num = App.ProxyMgr.AllianceProxy.GetAllianceHelpCount();
        View.SetData(num);
    }
}
