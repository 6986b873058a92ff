/*
 * Passes each HeartBeat event to the job proxy's LocalHeartBeat, ignoring the event's payload.
 */
using EventKit;
using UnityEngine;

/// <summary>
/// 本地Job的监控模块
/// </summary>
public class JobWatchModule : Module
{
    private void Start()
    {
        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    private void OnHeartBeat(object param)
    {
        App.ProxyMgr.JobProxy.LocalHeartBeat();
    }

} // class JobWatchModule
