/*
 * Shows or hides a camp building's training animation. When opened, it gets the troop type from
 * the building in its slot. On open and on each heartbeat, it checks whether any training job is
 * for that troop type and turns the "anim_training" child on or off to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using proto_structs;

public class CampBuildingMediator : CityBuildingMediator
{
    private string troopType;

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    public override void OnOpen(System.Object param)
    {
        base.OnOpen(param);

        CityProxy proxy = App.ProxyMgr.CityProxy;

        Building building = proxy.GetBuilding(slotId);
        // This is set once on open, and Reset compares every training job's troop type against it.
        troopType = TroopProxy.GetTroopType(building.name);

        Reset();
    }

    private void OnHeartBeat(System.Object param)
    {
        Reset();
    }

    private void Reset()
    {
        CityProxy proxy = App.ProxyMgr.CityProxy;
        JobProxy jobProxy = App.ProxyMgr.JobProxy;
        List<JobVO> jobs = jobProxy.GetJobsByType(JobVO.JobType.Training);

        bool trainAnimShow = false;
        foreach (JobVO job in jobs)
        {
            JobVO.TrainingJobArgs args = job.TrainingArgs;
            if (args.type == troopType)
            {
                trainAnimShow = true;
                break;
            }
        }

        Transform g = View.transform.Find("anim_training");
        if (g)
        {
            g.gameObject.SetActive(trainAnimShow);
        }
    }
}
