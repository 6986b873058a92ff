/*
 * Job row that shows either a description or a remaining time, plus a progress bar and a speed-up
 * or free button. SetData(JobVO) stores the job and has to come before the time-only SetData,
 * because RefreshUI reads the stored job. JobMenu switches between time and description through
 * SwitchContent, which crossfades the two labels on the app's task manager.
 */
using System;

using UnityEngine;


public class JobMenuItemJob : JobMenuItemBase
{
    private int _timeRemain;
    private string _jobDesc;
    private float _percentRunned;

    public UILabel lblJobDesc;
    public UILabel lblJobTime;
    public GameObject btnFree;
    public GameObject btnSpeedup;
    public UILabel lblSpeedUp;
    public UILabel lblFree;
    public UIProgressBar pbProgress;

    private JobVO _job;

    public Action<JobVO> hdlBtnSpeedUpClicked;

    /// <summary>
    /// Localizes the button labels and makes exactly one of the description and time labels
    /// visible, matching the mode JobMenu currently shows.
    /// </summary>
    public void Init(bool showTime)
    {
        this.Init();
        lblSpeedUp.text = DI18n.T("button.speedup");
        lblFree.text = DI18n.T("button.free-speedup");
        lblJobDesc.alpha = showTime ? 0.0f : 1.0f;
        lblJobTime.alpha = showTime ? 1.0f : 0.0f;
    }
    public void SetData(JobVO job, float percentRunned = 0f)
    {
        _job = job;
        // percentRunned defaults to 0, so a full refresh resets the bar until the next time
        // update.
        _timeRemain = job.TimeRemain;
        _jobDesc = job.JobDesc;
        this._percentRunned = percentRunned;
        this.SetData(job.Type);
        RefreshUI();
    }
    /// <summary>
    /// Used for periodic updates; the stored job, the icon and the description stay as they were.
    /// </summary>
    public void SetData(int timeRemain, float percentRunned)
    {
        _timeRemain= timeRemain;
        this._percentRunned = percentRunned;
        RefreshUI();
    }
    private void RefreshUI()
    {
        // Switches to the free button once; this method never turns the speed-up button back on.
        if (_job.FreeSpeedup && !btnFree.activeSelf)
        {
            btnFree.SetActive(true);
            btnSpeedup.SetActive(false);
        }
        // A remaining time of zero or less shows "-" and a full bar.
        if (_timeRemain > 0)
        {
            lblJobTime.text = TimeFormatter.FormatH2M2S2Trim(_timeRemain, -1);
            pbProgress.value = _percentRunned;
        }
        else
        {
            lblJobTime.text = "-";
            pbProgress.value = 1f;
        }
        lblJobDesc.text = _job.JobDesc;
    }

    #region Animation
    private bool _switchingToFree = false;
    private float _switchToFreeDur = 0.2f;
    private float _switchDur = 0.5f;
    private System.Collections.IEnumerator SwitchToFree()
    {
        _switchingToFree = true;
        var freePnl = btnFree.GetComponent<UIPanel>();
        var instantPnl = btnSpeedup.GetComponent<UIPanel>();
        btnFree.SetActive(true);
        var switchingTask = new MultiTask();
        switchingTask.AddSubTask(new UIPanelAlphaAnimation(freePnl, 0.0f, 1.0f, _switchToFreeDur).DoAnimation());
        switchingTask.AddSubTask(new UIPanelAlphaAnimation(instantPnl, 0.0f, 1.0f, _switchToFreeDur).DoAnimation());
        yield return switchingTask.Exec();
        btnSpeedup.SetActive(false);
        _switchingToFree = false;
    }
    #endregion

    #region Responsing to UI input

    public void OnBtnSpeedUpClicked()
    {
        if (hdlBtnSpeedUpClicked != null)
            hdlBtnSpeedUpClicked(_job);
    }

    public void SwitchContent(bool showTime)
    {
        // Runs on App.TaskMgr, so the caller does not wait for the crossfade.
        App.TaskMgr.Exec(SwitchContentCo(showTime));
    }

    private System.Collections.IEnumerator SwitchContentCo(bool showTime)
    {
        // When showTime is true, the time label fades from 0 to 1 and the description from 1 to 0
        // over _switchDur (0.5 s); when false, the fades run the other way.
        var timeBeginAlpha = showTime ? 0.0f : 1.0f;
        var timeEndAlpha = showTime ? 1.0f : 0.0f;
        var descBeginAlpha = showTime ? 1.0f : 0.0f;
        var descEndAlpha = showTime ? 0.0f : 1.0f;

        var switchTask = new MultiTask();
        switchTask.AddSubTask(new FloatPropertyUpdateAnimation(lblJobTime, timeBeginAlpha, timeEndAlpha, "alpha", _switchDur).DoAnimation());
        switchTask.AddSubTask(new FloatPropertyUpdateAnimation(lblJobDesc, descBeginAlpha, descEndAlpha, "alpha", _switchDur).DoAnimation());
        yield return switchTask.Exec();
    }

    #endregion
}
