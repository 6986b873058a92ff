/*
 * A Unity component that fills in the agent's device information and forwards samples to it.
 * Update asks the agent to post once at least 600000 ms of TickCount time have passed. The first
 * frame only records the start stamp.
 */
using UnityEngine;
using System;

public class StatisticsMgr: MonoBehaviour
{
    private const int CHECK_INTERVAL = 600000;
    private int nTimeStamp;

    private StatisticsAgent agent = new StatisticsAgent();

    public void InitAllStatistics()
    {
        agent.deviceModel = SystemInfo.deviceModel;
        agent.screenWidth = Screen.width;
        agent.screenHeight = Screen.height;
    }

    public void AddRequestSample(string[] tags, ulong elapstime)
    {
        agent.AddRequestSample(tags, elapstime);
    }

    public void AddOperationSample(string[] tags)
    {
        agent.AddOperationSample(tags);
    }


    protected void Update()
    {
        int curTimeStamp = System.Environment.TickCount;
        // 初始时间
        if (nTimeStamp == 0)
        {
            nTimeStamp = curTimeStamp;
            return;
        }

		int offset = curTimeStamp - nTimeStamp;
		// check time interval
		if (offset >= CHECK_INTERVAL)
		{
			// CheckPost returns without posting if an upload is still running, yet the stamp is
			// reset anyway, so the next attempt comes a full interval later.
			agent.CheckPost();
			nTimeStamp = curTimeStamp;
		}
	}
}
