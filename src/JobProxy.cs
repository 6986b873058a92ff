/*
 * Keeps the client's view of timed server jobs in a dictionary keyed by job id, with JobVO
 * wrapping each server record. JOB_INFO adds or updates one job, JOB_INFO_LIST rebuilds the
 * dictionary, and JOB_COMPLETE removes one; each posts events, and completion also shows a toaster
 * and plays a sound. LocalHeartBeat posts a local end event once per job when its countdown
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using proto_structs;
using common;

using GDSKit;

public class JobProxy : Proxy
{
    private bool _hasSatelliteCBJ;          // 卫星城建建造任务
    public bool HasSatelliteCBJ
    {
        get
        {
            return _hasSatelliteCBJ;
        }
    }

    /// <summary>
    /// DoDestroy sets this to null, and only LocalHeartBeat checks for that.
    /// </summary>
    private Dictionary<string, JobVO> _jobs = new Dictionary<string, JobVO>();
    public Dictionary<string, JobVO> Jobs
    {
        get
        {
            return _jobs;
        }
    }

    public List<JobVO> MainChromeJobs
    {
        get
        {
            // Jobs whose time ran out but are still in the dictionary are left out.
            List<JobVO> jobs = new List<JobVO>();
            jobs.AddRange(_jobs.Values);
            return jobs.FindAll(j => j.EndTime > App.ProxyMgr.ApplicationProxy.CurrentServerTime);
        }
    }

    public List<JobVO> MarchJobs
    {
        get
        {
            return this.GetJobsByType(JobVO.JobType.March);
        }
    }

    public List<JobVO> TrainingJobs
    {
        get
        {
            return this.GetJobsByType(JobVO.JobType.Training);
        }
    }

    public int TrainingTroopNumber
    {
        get
        {
            // Each TrainingArgs access deserializes the job's JSON args again.
            int sum = 0;
            foreach (JobVO job in this.TrainingJobs)
            {
                JobVO.TrainingJobArgs args = job.TrainingArgs;
                sum += args.quantity;
            }
            return sum;
        }
    }

    public override void DoInit()
    {
        this.RegisterNetworkHandlers();
        App.AppPauseHandler += this.AppPauseHandler;
    }

    public override void DoDestroy()
    {
        this.UnRegisterNetworkHandlers();
        App.AppPauseHandler -= this.AppPauseHandler;
        this._jobs = null;
    }

    public void LocalHeartBeat()
    {
        if (this._jobs == null)
            return;

        foreach (var kv in this._jobs)
        {
            // localEnded makes JobLocalEnd fire once per JobVO; updates through OnRpJobInfo keep
            // the same JobVO and its flag, while a list reload creates fresh JobVOs.
            if (kv.Value.TimeRemain <= 0 && !kv.Value.localEnded)
            {
                kv.Value.localEnded = true;
                App.EventMgr.Post(EventId.JobLocalEnd, kv.Value);
            }
        }
    }

    // @request
    public void RequestInstantJob(string id, SocketMgr.SuccessCallback onSuccess = null, SocketMgr.FailCallbak onFailed = null)
    {
        RqInstantJob rqInstant = RequestVO.Create<RqInstantJob>();
        rqInstant.id = id;
        App.SocketMgr.SendProto((uint)RequestId.H_PUT_INSTNANT_JOB, rqInstant.rqData.seqNum, rqInstant, true, onSuccess, onFailed);
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener((uint)ResponseId.JOB_COMPLETE, this.OnJobComplete);
        App.SocketMgr.AddListener((uint)ResponseId.JOB_INFO, this.OnRpJobInfo);
        App.SocketMgr.AddListener((uint)ResponseId.JOB_INFO_LIST, this.OnRpJobInfoList);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener((uint)ResponseId.JOB_COMPLETE, this.OnJobComplete);
        App.SocketMgr.RmListener((uint)ResponseId.JOB_INFO, this.OnRpJobInfo);
        App.SocketMgr.RmListener((uint)ResponseId.JOB_INFO_LIST, this.OnRpJobInfoList);
    }

    void OnJobComplete(object vo)
    {
        RpJobComplete jc = vo as RpJobComplete;
        // Unknown ids are ignored. The job is removed before OneJobRemoving is posted, so
        // listeners querying Jobs no longer find it.
        if (this._jobs.ContainsKey(jc.completedJobId))
        {
            JobVO jobvo = this._jobs[jc.completedJobId];
            this._jobs.Remove(jc.completedJobId);

            // 增加移除jobVO的Post
            App.EventMgr.Post(EventId.OneJobRemoving, jobvo);

            if (jobvo.Type == JobVO.JobType.Training)
            {
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.train_job_finish"));
                // Example: troop type "Archer" plays "se_city_archer_trainingcomplete".
                App.SoundMgr.Play("se_city_" + jobvo.TrainingArgs.type.ToLower() + "_trainingcomplete");
            }
            else if (JobProxy.IsBuildingJob(jobvo.Type))
            {
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.upgrade_job_finish"));
                App.SoundMgr.Play("se_other_instant");
            }
            else if (jobvo.Type == JobVO.JobType.Research)
            {
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.research_job_finished"));
                App.SoundMgr.Play("se_other_instant");
            }

            if (JobProxy.IsJobMenuCareJob(jobvo.Type))
            {
                // Only training, building, transport and research jobs raise this menu event,
                // which carries the id rather than the JobVO.
                App.EventMgr.Post(EventId.OneBuildTrainTransportResearchJobRemoved, jc.completedJobId);
            }

            if (jobvo.Type == JobVO.JobType.SatelliteCityBuilding)
            {
                _hasSatelliteCBJ = false;
            }
        }
    }

    void OnRpJobInfo(object vo)
    {
        RpJobInfo rp = vo as RpJobInfo;

        if (this._jobs.ContainsKey(rp.id))
        {
            if (this._jobs.ContainsKey(rp.id))
            {
                // The existing JobVO keeps its identity and only swaps data, so references held
                // elsewhere see the new times.
                this._jobs[rp.id].JobData = rp;

                App.EventMgr.Post(EventId.OneJobUpdated, rp.id);
            }
        }
        else
        {
            JobVO job = new JobVO(rp);
            this._jobs.Add(job.JobID, job);

            App.EventMgr.Post(EventId.OneJobAdded, job.JobID);

            JobVO.JobType jobType = job.Type;
            if (JobProxy.IsBuildingJob(jobType) || jobType == JobVO.JobType.Research)
            {
                // The alliance-help hint needs a new building or research job with Duration above
                // 300 and an alliance: 300 gets no hint, 301 does.
                if (job.Duration > 300 && App.ProxyMgr.AllianceProxy.HasAlliance())
                {
                    var v = new Dictionary<string, System.Object>();
                    v.Add("job_name", job.JobDesc);
                    App.GUIMgr.ShowTextToaster(DI18n.T("toaster.apply_alliance_help", v));
                }
            }

            if (jobType == JobVO.JobType.SatelliteCityBuilding)
            {
                _hasSatelliteCBJ = true;
            }
        }
    }

    // composite job
    void OnRpJobInfoList(object vo)
    {
        List<string> ids = new List<string>();

        // Non-menu jobs are dropped first, so ids holds only menu jobs; after the rebuild each of
        // them missing from the new list gets the removal event. Example: old A (building) and B
        // (march), new list {B}: only A is reported, and the reload posts no added or removing
        // events.
        Utils.RemoveAll(this._jobs, job => !JobProxy.IsJobMenuCareJob(job.Type));
        ids.AddRange(this._jobs.Keys);
        this._jobs.Clear();

        RpJobInfoList rp = vo as RpJobInfoList;

        // Recomputed from scratch: set if any listed job is a satellite city building.
        _hasSatelliteCBJ = false;

        foreach (RpJobInfo jobInfo in rp.jobList)
        {
            JobVO v = new JobVO(jobInfo);
            this._jobs.Add(v.JobID, v);

            if (v.Type == JobVO.JobType.SatelliteCityBuilding)
            {
                _hasSatelliteCBJ = true;
            }
        }

        foreach (string id in ids)
        {
            if (!this._jobs.ContainsKey(id))
                App.EventMgr.Post(EventId.OneBuildTrainTransportResearchJobRemoved, id);
        }
    }

    public void RequestInstantJobByMarchId(string marchId, SocketMgr.SuccessCallback successCallback = null)
    {
        RqInstantJob rqInstant = RequestVO.Create<RqInstantJob>();
        rqInstant.id = this.GetJobIdByMarchId(marchId);
        // Throws UnityException instead of sending when no tracked job has this march id.
        if (!string.IsNullOrEmpty(rqInstant.id))
        {
            App.SocketMgr.SendProto((uint)RequestId.H_PUT_INSTNANT_JOB, rqInstant.rqData.seqNum, rqInstant, true, successCallback, null);
        }
        else
        {
            throw new UnityException("You dont have the march in your job.");
        }
    }

    /// <summary>
    /// Returns the first match in dictionary order; transport jobs match on their own JobID because
    /// MarchId returns it for them.
    /// </summary>
    public string GetJobIdByMarchId(string marchId)
    {
        foreach (JobVO job in this._jobs.Values)
        {
            if (job.MarchId == marchId)
            {
                return job.JobID;
            }
        }

        return null;
    }

    public JobVO GetJobByJobID(string jobID)
    {
        JobVO job = null;
        Jobs.TryGetValue(jobID, out job);
        return job;
    }

    /// <summary>
    /// Only building types are checked, since GetSlotId asserts one and parses args as the slot.
    /// </summary>
    public JobVO GetJobBySlotId(uint slotId)
    {
        foreach (KeyValuePair<string, JobVO> kv in this._jobs)
        {
            JobVO job = kv.Value;

            if (JobProxy.IsBuildingJob(job.Type) && job.GetSlotId() == slotId)
            {
                return job;
            }
        }

        return null;
    }

    public List<JobVO> GetJobsByType(JobVO.JobType type)
    {
        List<JobVO> jobs = new List<JobVO>();
        jobs.AddRange(this._jobs.Values);
        return jobs.FindAll(j => j.Type == type);
    }

    public static bool IsBuildingJob(JobVO.JobType jobType)
    {
        return jobType == JobVO.JobType.Building || jobType == JobVO.JobType.SatelliteCityBuilding;
    }

    public static bool IsJobMenuCareJob(JobVO.JobType jobType)
    {
        return jobType == JobVO.JobType.Training || IsBuildingJob(jobType) || jobType == JobVO.JobType.Transport || jobType == JobVO.JobType.Research;
    }

    public static bool IsMarchJob(JobVO.JobType jobType)
    {
        // Mining is not listed here although JobVO.MarchId reads a march id from Mining jobs.
        return jobType == JobVO.JobType.Retreat || jobType == JobVO.JobType.March || jobType == JobVO.JobType.Transport || jobType == JobVO.JobType.Reinforce;
    }

    public int GetInstantFinishRuby(string jobId)
    {
        // Returns 0 for unknown ids and whenever AppEnv.IsFTE is set.
        if (!this.Jobs.ContainsKey(jobId) || AppEnv.IsFTE)
            return 0;

        global::JobVO j = this.GetJobByJobID(jobId);
        if (j.Type == JobVO.JobType.March || j.Type == JobVO.JobType.Retreat)
        {
            int time = this.Jobs[jobId].TimeRemain;
            time = Mathf.Max(time, 1);
            // One unit per started 10 seconds, with at least 1 second counted: 25 seconds gives
            // ceil(2.5) = 3 and a finished march still gives 1; then scaled by DiscountFactor and
            // rounded up.
            int timeInMinute = Mathf.CeilToInt(time * 0.1f);
            return (int)Math.Ceiling(timeInMinute * App.ProxyMgr.CityProxy.DiscountFactor(timeInMinute));
        }

        int timeDifTotal = this.Jobs[jobId].TimeRemain;
        if (timeDifTotal <= 0)
            return 0;

        // 80 per hour of remaining seconds, rounded up: 3600 gives 80, 100 gives ceil(2.22) = 3;
        // finished jobs cost 0. The discount is applied the same way.
        int exchange = (int)Math.Ceiling((float)(timeDifTotal) * 80 / 3600);
        return (int)Math.Ceiling(exchange * App.ProxyMgr.CityProxy.DiscountFactor(exchange));
    }

    public void AppPauseHandler(bool pause)
    {
    }
}

/// <summary>
/// Every derived value reads the current RpJobInfo, so replacing JobData changes them all.
/// </summary>
public class JobVO
{
    /// <summary>
    /// Cast directly from the server's numeric type field, so these numbers must stay; CityBuilding
    /// is an alias of Building.
    /// </summary>
    public enum JobType : int
    {
        Building = 2,
        Retreat = 3,
        Training = 4,
        March = 7,
        Mining = 8,
        Research = 10,
        Transport = 11,
        Reinforce = 12,
        KingdomQuest = 15,              //每日任务
        SatelliteCityBuilding = 16,     //卫星城建建造
        CityBuilding = Building
    }

    public const int FREE_TIME_BASE = 300;        // 5 minites

    public class TrainingJobArgs
    {
        public string type;
        public int quantity;
        public int level;
    }

    /// <summary>
    /// Set only by JobProxy.LocalHeartBeat and never reset on this instance.
    /// </summary>
    public bool localEnded = false;
    private RpJobInfo _jobData;
    public JobVO(RpJobInfo jobData)
    {
        this._jobData = jobData;
    }

    //---------- format data -----
    public JobType Type
    {
        get
        {
            return (JobType)this._jobData.type;
        }
    }

    public RpJobInfo JobData
    {
        get
        {
            return this._jobData;
        }
        set
        {
            this._jobData = value;
        }
    }

    public int TimeRemain
    {
        get
        {
            // EndTime is unsigned, so the guard keeps a passed end at 0: end 1000 with now 940
            // gives 60, now 1010 gives 0.
            if (this.EndTime > App.ProxyMgr.ApplicationProxy.CurrentServerTime)
                return (int)(this.EndTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
            return 0;
        }
    }

    public bool HasFinish
    {
        get
        {
            return this.TimeRemain <= 0;
        }
    }

    public ulong EndTime
    {
        get
        {
            return this._jobData.runAt;
        }
    }

    public uint Duration
    {
        get
        {
            return this._jobData.duration;
        }
    }

    public string JobDesc
    {
        get
        {
            switch (this.Type)
            {
                case JobType.Building:
                case JobType.SatelliteCityBuilding:
                    // Shows the level being upgraded to: a level 4 building reads as its name with
                    // "(Lv.5)".
                    uint slotId = this.GetSlotId();
                    Building building = App.ProxyMgr.CityProxy.GetBuilding(slotId);
                    return DI18n.T("building." + building.name + ".name") + "(Lv." + (building.level + 1).ToString() + ")";

                case JobType.Training:
                    TrainingJobArgs trainJobArgs = this.TrainingArgs;
                    // Type archer at level 2 looks up troop.archer_2.name, followed by the
                    // quantity in parentheses.
                    return DI18n.T("troop." + trainJobArgs.type + "_" + trainJobArgs.level + ".name") + "(" + trainJobArgs.quantity.ToString() + ")";

                case JobType.Transport:
                    return this._jobData.args;

                case JobType.Research:
                    string researchName = this.GetResearchName();
                    int researchLevel = App.ProxyMgr.ResearchProxy.GetResearchLevel(researchName);
                    return DI18n.T("research." + researchName + ".name") + "(Lv." + (researchLevel + 1).ToString() + ")";

                default:
                    return "-";
            }
        }
    }

    public bool FreeSpeedup
    {
        get
        {
            switch (this.Type)
            {
                case JobType.Building:
                case JobType.Research:
                case (JobType.SatelliteCityBuilding):
                    // With VIP free_time 120, free speedup applies at 420 seconds or fewer
                    // remaining.
                    return TimeRemain <= FREE_TIME_BASE + App.ProxyMgr.VIPProxy.CurrentLevelGDS().free_time;
                default:
                    return false;
            }
        }
    }

    public string JobID
    {
        get
        {
            return this._jobData.id;
        }
    }

    //--------- extra data -----
    public uint GetSlotId()
    {
        Utils.Assert(JobProxy.IsBuildingJob(this.Type));
        // args holds the slot as text; uint.Parse throws FormatException if it is not numeric.
        return uint.Parse(this._jobData.args);
    }

    public string GetResearchName()
    {
        Utils.Assert(Type == JobType.Research);
        return this._jobData.args;
    }

    public TrainingJobArgs TrainingArgs
    {
        get
        {
            Utils.Assert(this.Type == JobType.Training, "Get TrainingArgs not training job");
            return JsonConvert.DeserializeObject<TrainingJobArgs>(this._jobData.args);
        }
    }

    public string MarchId
    {
        get
        {
            // Movement and mining jobs return args, transport returns its own JobID, all other
            // types null.
            string marchId = null;
            switch (this.Type)
            {
                case JobType.Retreat:
                case JobType.March:
                case JobType.Mining:
                case JobType.Reinforce:
                    marchId = this._jobData.args;
                    break;
                case JobType.Transport:
                    marchId = this.JobID;
                    break;
                default:
                    break;
            }

            return marchId;
        }
    }
}
