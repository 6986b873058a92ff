/*
 * Keeps the job menu in sync with the job proxy. On open it keeps only the main-chrome jobs whose
 * type IsJobMenuCareJob accepts and hands them to the view. After that, job add, update and remove
 * events patch single rows, and each heartbeat refreshes the remaining times. A coroutine started
 * on open flips the rows between description and time every _switchInterval seconds until OnRemove
 * raises _stopSwitch.
 */
using System.Collections;
using System.Collections.Generic;
using EventKit;

public class JobMenuMediator : Mediator <JobMenu>
{
    /// <summary>
    /// Shared with SwitchJobDescCo; OnRemove sets it true so the loop exits at its next wake-up.
    /// </summary>
    private bool _stopSwitch;
    private float _switchInterval = 3f;

    public override void OnOpen (object param)
    {
        base.OnOpen (param);

		List <JobVO> jobs = App.ProxyMgr.JobProxy.MainChromeJobs;

		// remove unneccessary job on main chrome
		jobs.RemoveAll(job => !JobProxy.IsJobMenuCareJob(job.Type));

		List<JobMenuItemPrompt.JobMenuPromptInfo> listJobMenuPromptInfo = new List<JobMenuItemPrompt.JobMenuPromptInfo>();

        View.SetData(jobs, listJobMenuPromptInfo);
        View.hdlBtnSpeedUpClicked = OnSpeedUp;

        AddListener (EventId.OneJobAdded, OnOneJobAdded);
        AddListener (EventId.OneJobUpdated, OnOneJobUpdated);
        AddListener (EventId.OneBuildTrainTransportResearchJobRemoved, OnOneJobRemoved);
        AddListener (EventId.HeartBeat, OnHeartBeat);

        // Started once per open; it runs until OnRemove sets _stopSwitch.
        App.TaskMgr.Exec (SwitchJobDescCo ());
    }

    public override void OnRemove ()
    {
        _stopSwitch = true;
        base.OnRemove ();
    }

    void OnHeartBeat(object param)
    {
        View.UpdateJobTime ();
    }

    public void OnOneJobUpdated (object param)
    {
        string id = param as string;

        // Added and updated ids are looked up again and passed on only when the job still exists
        // and its type is one the menu shows.
        if (App.ProxyMgr.JobProxy.Jobs.ContainsKey (id))
        {
            JobVO jobvo = App.ProxyMgr.JobProxy.Jobs [id];

			// remove unnecessary job
			if (JobProxy.IsJobMenuCareJob(jobvo.Type))
            	View.UpdateOneJob (jobvo);
        }

    }

    public void OnOneJobAdded (object param)
    {

        string id = param as string;

        if (App.ProxyMgr.JobProxy.Jobs.ContainsKey (id))
        {
            JobVO jobvo = App.ProxyMgr.JobProxy.Jobs [id];

			// remove unnecessary job
			if (JobProxy.IsJobMenuCareJob(jobvo.Type))
            	View.AddOneJob (jobvo);
        }
    }

    public void OnOneJobRemoved (object param)
    {
        string id = param as string;
        // Removals are not filtered by type; the id goes to the view as is.
        View.RemoveOneJob (id);
    }

    public void OnSpeedUp(JobVO job)
    {
        // Re-reads the job by id so the checks use the proxy's current entry; a missing or
        // finished job ends here.
        JobVO job1 = App.ProxyMgr.JobProxy.GetJobByJobID(job.JobID);

        if (job1 == null || job1.HasFinish)
            return;

        // Free speed-ups are requested directly; otherwise the InstantFinish dialog opens with the
        // job id and no callback.
        if (job1.FreeSpeedup)
            App.ProxyMgr.JobProxy.RequestInstantJob (job.JobID, null, null);
        else
            App.GUIMgr.OpenDialog (GUIDialogId.InstantFinish, new Tupple<string, System.Action>(job.JobID, null));
    }

    private IEnumerator SwitchJobDescCo ()
    {
        _stopSwitch = false;
        bool showTime = false;

        // showTime alternates per pass: false at once, true after 3 seconds, false again after 6,
        // and so on.
        while (!_stopSwitch)
        {
            View.SwitchContent (showTime);
            showTime = !showTime;
            yield return Task.Wait (_switchInterval);
        }
        yield break;
    }
}
