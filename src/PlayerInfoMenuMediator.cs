/*
 * Drives the player header. A player update or new march teams trigger a full refresh plus the
 * glory unlock effect, while heartbeats and building lists refresh only the energy line. Opening
 * registers the player head as the NobilityClickPlayerHead FTE trigger, and FTENobilityStart
 * registers it again.
 */
using UnityEngine;
using EventKit;
using proto_structs;
using GDSKit;

public class PlayerInfoMenuMediator : Mediator <PlayerInfoMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.PlayerUpdate, OnPlayerUpdate);
        AddListener(EventId.MarchTeamsReceived, OnPlayerUpdate);
        AddListener(EventId.HeartBeat, OnHeartBeat);
        AddListener(EventId.BuildingListReceived, OnBuildingUpdated);

        AddListener (EventId.FTENobilityStart, (param) =>
		             {
						Debugger.Log("EventId.FTENobilityStart");
						 FTEMask.AddTrigger("NobilityClickPlayerHead", View.playerHead);
		             });
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.Init();
        Refresh();



		FTEMask.AddTrigger("NobilityClickPlayerHead", View.playerHead);
    }
    void OnCanUnlockGlory(object param)
    {
        View.UpdateCanUnlockGloryUI();
    }
    void OnPlayerUpdate(object param)
    {
        Refresh();

        OnCanUnlockGlory(param);
    }

    void OnBuildingUpdated(object param)
    {
        RefreshEnergy();
    }

    void OnHeartBeat(object param)
    {
        RefreshEnergy();
    }

    void Refresh()
    {
        int MAX_LEVEL = 100;
        PlayerProxy pp = App.ProxyMgr.PlayerProxy;
        int curLv = (int)pp.player.level;
        player_level info = App.GDSMgr.Getplayer_level(curLv);
        // The next level is capped at 100, so at level 100 both thresholds come from the same row.
        player_level nextInfo = App.GDSMgr.Getplayer_level(Mathf.Min(curLv + 1, MAX_LEVEL));
        View.SetData(pp.player, info.player_exp, nextInfo.player_exp, App.ProxyMgr.VIPProxy.VIPLevel());
        RefreshEnergy();
    }

    void RefreshEnergy()
    {
        // Reads energy and its limit from the player proxy on each call, so each heartbeat shows
        // the current values.
        uint limit = App.ProxyMgr.PlayerProxy.GetEnergyLimit();
        View.SetEnergy(App.ProxyMgr.PlayerProxy.GetCurrentEnergy(), limit);
    }
}
