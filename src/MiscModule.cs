/*
 * On each HeartBeat after a successful login, reads the current skill point count and refreshes
 * the general upgrade flag only when the count differs from the last value seen. A received march
 * team list refreshes the flag unconditionally.
 */
using EventKit;
using UnityEngine;

public class MiscModule : Module
{
    public MiscModule()
    {

    }

    private void Start()
    {
        AddListener(EventId.HeartBeat, OnHeartBeat);
        AddListener(EventId.MarchTeamsReceived, OnMarchTeamsReceived);
    }

    private void OnHeartBeat(object param)
    {
        // Each link is null-checked, so heartbeats that arrive before the proxies exist or before
        // login do nothing.
        if (null != App.ProxyMgr && null != App.ProxyMgr.LoginProxy && App.ProxyMgr.LoginProxy.LoginSuccessful) 
        {
            var curPoint = App.ProxyMgr.PlayerProxy.GetCurrentSkillPoint(GameUtils.GetSkillPointPoolCapacity());
            if (curPoint != preSkillPoint) {
                App.ProxyMgr.GeneralProxy.RefreshGeneralUpgradeFlag();
                preSkillPoint = curPoint;
            }
        }
    }

    /// <summary>
    /// Starts at 0, so the first logged-in heartbeat with a nonzero count always triggers a
    /// refresh.
    /// </summary>
    private int preSkillPoint = 0;

    private void OnMarchTeamsReceived(object param)
    {
        App.ProxyMgr.GeneralProxy.RefreshGeneralUpgradeFlag();
        
    }

} // class MiscModule
