/*
 * Shows one child building of a reinforce building per reinforcement team, up to ten. It updates
 * on open and whenever reinforce data arrives, and with no teams the first child stays visible.
 */
using System;
using System.Collections.Generic;
using proto_structs;

public class ReinforceBuildingMediator : CityBuildingMediator
{
    public override void OnRegister()
    {
        base.OnRegister();
        mRallyPoint = this.gameObject.GetComponent<CityBuildingReinforce> ();
        this.AddListener(EventId.AllianceReinforceReceived, OnReinforceDataUpdate);
    }
    
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        OnReinforceDataUpdate(null);
    }

    void OnReinforceDataUpdate(object param)
    {
        List<proto_structs.RpReinforceTeam> teams = App.ProxyMgr.MarchProxy.ReinforceTeams;

        // For example, 3 teams show children 0–2 and hide 3–9, so childrenBuildings needs ten
        // entries.
        for(int i = 0; i < 10; ++i)
        {
            mRallyPoint.SetChildActive (i, i < teams.Count);
        }

        if (teams.Count == 0)
        {
            mRallyPoint.SetChildActive (0, true);
        }
    }

    private CityBuildingReinforce mRallyPoint = null;
}
