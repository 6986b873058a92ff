/*
 * Side panel that lists running jobs and prompts as rows that slide in, slide out, rise and fall.
 * The data lives in _jobs and _prompts. The spawned rows live in _items, keyed by a one-character
 * prefix ('J' or 'P') plus the id, so a job id and a prompt id cannot collide. Each add, each
 * remove and the first opening is wrapped in a UIAnimTask whose conflict handler answers Queue:
 * the data lists change at once, and the rows follow when the queued coroutine runs. Each change
 * in row count re-checks whether the scroll view is needed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class JobMenu : ChromeIconsMenu
{
    public int yInterval = 10;
    public int maxJobCount = 8;
    public int clipCount = 3;
    public float jobMenuItemSlideInDuration = 0.6f;
    public float jobMenuItemSlideOutDuration = 0.6f;
    public float jobMenuItemFallDuration = 0.6f;
    public float jobMenuItemFallDelay = 0.1f;
    private const char JobItemPrefix = 'J';
    private const char PromptItemPrefix = 'P';

    public JobMenuItemJob jobMenuItemTemplate;
    public JobMenuItemPrompt jobMenuPromptTemplate;
    public GameObject scrollRegion;

    /// <summary>
    /// The y where the next top-inserted row goes. It grows by one row step per top insertion,
    /// shrinks after a fall, grows after a rise, and is reset to 0 when the list empties or is
    /// rebuilt on first opening.
    /// </summary>
    private float _yOffset = 0;
    private List<JobVO> _jobs = new List<JobVO>();
    private List<JobMenuItemPrompt.JobMenuPromptInfo> _prompts = new List<JobMenuItemPrompt.JobMenuPromptInfo>();
    /// <summary>
    /// Rows keyed by prefix plus id; for example, job "12" is "J12" and prompt "12" is "P12".
    /// </summary>
    private Dictionary<string, JobMenuItemBase> _items = new Dictionary<string, JobMenuItemBase>();

    /// <summary>
    /// When chrome icon is clicked to show JobMenu, the job menu is bounced once.
    /// </summary>
    private bool _firstTimeOpened = true;

    public Action<JobVO> hdlBtnSpeedUpClicked;
    private bool _showTime = false;
    public GameObject scrollBar;
    public UIScrollView scrollView;

    #region Implement Menu methods

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        var layout = GetComponent<GUIAnchor>();

        var width = layout.width;
        // The whole panel slides horizontally from -width to 0 when opening and back when closing,
        // always at y 0.
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
           new Vector2(-width, 0),
           new Vector2(0, 0),
           openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(0, 0),
            new Vector2(-width, 0),
            closeDuration);
    }

    private string JobIdToMenuItemId(string jobId)
    {
        return JobItemPrefix + jobId;
    }

    private string PromptIdToMenuItemId(string promptId)
    {
        return PromptItemPrefix + promptId;
    }

    /// <summary>
    /// Maps an item id to a position in the prompts-then-jobs order that FallJobItemsCoroutine
    /// uses. With 3 prompts, the prompt stored at list index 0 gets 2 and the one at index 2 gets
    /// 0, while the job at _jobs index 1 gets 1 + 3 = 4. An unknown prefix is logged and gives -1.
    /// </summary>
    private int GetIndexByItemId(string itemId)
    {
        var prefix = itemId[0];
        var index = -1;
        switch (prefix)
        {
            case JobItemPrefix:
                var jobId = itemId.Remove(0, 1);
                index = _jobs.FindIndex(j => j.JobID == jobId);
                index += _prompts.Count; // Let index of prompt come before that of job.
                break;
            case PromptItemPrefix:
                var promptId = itemId.Remove(0, 1);
                index = _prompts.Count - 1 - _prompts.FindIndex(j => j.id == promptId); // Prompt is created at begining.
                break;
            default:
                Debug.LogError(String.Format("GetIndexByItemId untreated {0}", prefix));
                break;
        }
        return index;
    }

    #endregion

    /// <summary>
    /// Replaces both lists but creates no rows; rows come from the first opening or from the Add
    /// methods.
    /// </summary>
    public void SetData(List<JobVO> jobs, List<JobMenuItemPrompt.JobMenuPromptInfo> prompts)
    {
        _jobs.Clear();
        _jobs.AddRange(jobs);

        _prompts.Clear();
        _prompts.AddRange(prompts);
    }
    #region Animation

    public void SwitchContent(bool showTime)
    {
        // Stored so that rows created later start in the same mode, through JobMenuItemJob.Init.
        _showTime = showTime;
        foreach (var item in _items)
        {
            // Prompt rows have no JobMenuItemJob component and are skipped.
            var jobItem = item.Value.GetComponent<JobMenuItemJob>();
            if (jobItem != null)
            {
                jobItem.SwitchContent(showTime);
            }
        }
    }

    private void OnBtnSpeedUpClicked(JobVO job)
    {
        if (hdlBtnSpeedUpClicked != null)
            hdlBtnSpeedUpClicked(job);
    }

    /// <summary>
    /// Refreshes the existing row only. If there is no row, nothing happens, and _jobs is not
    /// touched.
    /// </summary>
    public void UpdateOneJob(JobVO job)
    {
        var itemId = JobIdToMenuItemId(job.JobID);
        if (_items.ContainsKey(itemId))
        {
            var jobItem = _items[itemId].GetComponent<JobMenuItemJob>();
            if (jobItem != null)
            {
                jobItem.SetData(job);
            }
        }
    }

    public void UpdateJobTime()
    {
        foreach (var job in _jobs)
        {
            var itemId = JobIdToMenuItemId(job.JobID);
            if (!_items.ContainsKey(itemId))
            {
                continue;
            }
            var jobItem = _items[itemId].GetComponent<JobMenuItemJob>();
            if (jobItem != null)
            {
                // Remaining seconds are EndTime minus the current server time, and progress is 1
                // minus remaining / Duration. With Duration 100 and 25 s left, the row shows 25 s
                // and 0.75.
                jobItem.SetData((int)(job.EndTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime), 1.0f - (float)(job.EndTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime) / job.Duration);
            }
        }
    }

    public void RemoveOneJob(string jobId)
    {
        var itemId = JobIdToMenuItemId(jobId);
        // The job stays in _jobs until the queued removal has run, because the fall needs its
        // index.
        RemoveItem(itemId, () => { _jobs.RemoveAll(obj => obj.JobID == jobId); });
    }

    public void RemoveOnePrompt(string promptId)
    {
        var itemId = PromptIdToMenuItemId(promptId);
        RemoveItem(itemId, () => { _prompts.RemoveAll(obj => obj.id == promptId); });
    }

    /// <summary>
    /// sc is the data cleanup to run after the row animations; the coroutine is queued in the same
    /// way as the adds.
    /// </summary>
    private void RemoveItem(string itemId, Action sc)
    {
        var animTask = new UIAnimTask(UIAnimTask.UIAnimType.JobAddRemoved);
        animTask.animTask = RemoveAndFallCoroutine(itemId, sc);
        animTask.checkConflictHandler = (para) => { return UIAnimTask.UIAnimConflictType.Queue; };
        App.UIAnimMgr.StartAnim(animTask);
    }

    private IEnumerator RemoveAndFallCoroutine(string itemId, Action sc)
    {
        // Animations are queued, so an earlier add has already run; with no item only the data is
        // removed.
        if (!_items.ContainsKey(itemId))
        {
            sc();
            yield break;
        }
        // Takes the row out of _items at once and waits for its slide-out before the remaining
        // rows fall.
        yield return RemoveOneJobItemCoroutine(itemId);
        if (_items.Count >= 1) // _items.Count is guaranteed larger 0 now. 
        {
            yield return FallJobItemsCoroutine(itemId);
        }
        else // all items have been wiped off.
        {
            _yOffset = 0;
        }
        // Runs last so that GetIndexByItemId, called during the fall, still finds the removed id
        // in _jobs or _prompts.
        sc();
    }

    private IEnumerator RemoveOneJobItemCoroutine(string itemId)
    {
        if (!_items.ContainsKey(itemId))
        {
            yield break;
        }
        var jobItem = _items[itemId]; //find object
        var anchor = jobItem.gameObject.GetComponent<GUIAnchor>();
        // Slides left by the row's own width while keeping its y, and destroys the object once the
        // slide completes.
        var fadingPos = new Vector2(-anchor.Size.x, anchor.Position.y);
        var jobFadingAnim = new GUIAnchorSlideAnimation(anchor, anchor.Position, fadingPos, jobMenuItemSlideOutDuration);
        // Dropped from the dictionary before the slide, so the sort in the fall and any later
        // lookups already ignore it.
        _items.Remove(itemId);
        jobFadingAnim.completeHandler = () =>
        {
            NGUITools.Destroy(jobItem.gameObject);
        };

        yield return jobFadingAnim.DoAnimation();
    }

    /// <summary>
    /// Null rows sort first; all others are ordered by ascending anchor y.
    /// </summary>
    private static int CompareItemByAnchorY(JobMenuItemBase x, JobMenuItemBase y)
    {
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        if (y == null)
        {
            return 1;
        }
        var panelX = x.gameObject.GetComponent<GUIAnchor>();
        var panelY = y.gameObject.GetComponent<GUIAnchor>();
        Vector2 posX = panelX.Position;
        return posX.y.CompareTo(panelY.Position.y);
    }

    private IEnumerator FallJobItemsCoroutine(string itemId)
    {
        // Only rows from this index onward, in ascending-y order, move down; the rows before it
        // stay in place.
        int jobIdx = GetIndexByItemId(itemId);

        if (jobIdx == -1)
        {
            yield break;
        }
        int fromIdx = jobIdx;
        #region sort jobs

        List<JobMenuItemBase> sortedItems = new List<JobMenuItemBase>();
        sortedItems.AddRange(_items.Values);
        sortedItems.Sort(CompareItemByAnchorY);
        #endregion
        var fallingTask = new MultiTask();
        var delay = 0.0f;

        // One row step is yInterval plus the template height, for example 10 + 60 = 70.
        var fallingDis = this.yInterval + jobMenuItemTemplate.GetComponent<GUIAnchor>().Size.y;
        for (var i = fromIdx; i < sortedItems.Count; i++)
        {
            var jobItem = sortedItems[i];
            var anchor = jobItem.gameObject.GetComponent<GUIAnchor>();
            var fallingPos = new Vector2(anchor.Position.x, anchor.Position.y - fallingDis);
            var jobFallingAnim = new GUIAnchorSlideAnimation(anchor, anchor.Position, fallingPos, jobMenuItemFallDuration);
            // Each row starts jobMenuItemFallDelay after the previous one, so with 0.1 s the third
            // moving row starts at 0.2 s.
            var delayTask = new DelayTask(jobFallingAnim.DoAnimation(), delay);
            fallingTask.AddSubTask(delayTask);
            delay += jobMenuItemFallDelay;
        }
        yield return fallingTask.Exec();
        // Moves the next top insertion point one step lower to match the rows.
        _yOffset -= fallingDis;
        CheckScrollView(_items.Count);
    }

    /// <summary>
    /// Adds the job to _jobs immediately; its row is created when the queued animation runs.
    /// </summary>
    public void AddOneJob(JobVO job)
    {
        _jobs.Add(job);
        var animTask = new UIAnimTask(UIAnimTask.UIAnimType.JobAddRemoved);
        animTask.animTask = AddOneJobItemCoroutine(job);
        animTask.checkConflictHandler = (para) => { return UIAnimTask.UIAnimConflictType.Queue; };
        App.UIAnimMgr.StartAnim(animTask);
    }

    private IEnumerator AddOneJobItemCoroutine(JobVO job)
    {
        var jobItem = (JobMenuItemJob)GameObject.Instantiate(jobMenuItemTemplate);
        jobItem.Init(this._showTime);
        jobItem.SetData(job);
        jobItem.hdlBtnSpeedUpClicked = OnBtnSpeedUpClicked;
        // click event
        UIEventListener.Get(jobItem.sprItem.gameObject).onClick = (obj) =>
        {
            // Uses the JobVO captured when the row was created, not any later update.
            App.ProxyMgr.MarchProxy.HandlePositionTransport(job);
        };

        // Jobs always go in on top at _yOffset, without moving the other rows.
        yield return AddOneItemCoroutine(jobItem, JobIdToMenuItemId(job.JobID), true);
    }

    public void AddOnePrompt(JobMenuItemPrompt.JobMenuPromptInfo prompt)
    {
        //Let prompt order equal to that of jobs
        _prompts.Add(prompt);
        var animTask = new UIAnimTask(UIAnimTask.UIAnimType.JobAddRemoved);
        animTask.animTask = AddOnePromptItemCoroutine(prompt);
        animTask.checkConflictHandler = (para) => { return UIAnimTask.UIAnimConflictType.Queue; };
        App.UIAnimMgr.StartAnim(animTask);
    }

    /// <summary>
    /// isInTop defaults to false, so a prompt added through AddOnePrompt enters at y 0 after every
    /// existing row has risen one step.
    /// </summary>
    private IEnumerator AddOnePromptItemCoroutine(JobMenuItemPrompt.JobMenuPromptInfo prompt, bool isInTop = false)
    {
        var promptItem = (JobMenuItemPrompt)GameObject.Instantiate(jobMenuPromptTemplate);
        promptItem.SetDate(prompt);
        yield return AddOneItemCoroutine(promptItem, PromptIdToMenuItemId(prompt.id), isInTop);
    }

    private IEnumerator RiseAllJobItemsCoroutine()
    {
        #region sort jobs
        List<JobMenuItemBase> sortedItems = new List<JobMenuItemBase>();
        sortedItems.AddRange(_items.Values);
        sortedItems.Sort(CompareItemByAnchorY);
        // Sorted by descending y, so the highest row starts rising first and the lowest last.
        sortedItems.Reverse();
        #endregion
        var risingTask = new MultiTask();
        var delay = 0.0f;

        var fallingDis = this.yInterval + jobMenuItemTemplate.GetComponent<GUIAnchor>().Size.y;
        for (var i = 0; i < sortedItems.Count; i++)
        {
            var jobItem = sortedItems[i];
            var anchor = jobItem.gameObject.GetComponent<GUIAnchor>();
            var risingPos = new Vector2(anchor.Position.x, anchor.Position.y + fallingDis);
            var jobRisingAnim = new GUIAnchorSlideAnimation(anchor, anchor.Position, risingPos, jobMenuItemFallDuration);
            var delayTask = new DelayTask(jobRisingAnim.DoAnimation(), delay);
            risingTask.AddSubTask(delayTask);
            delay += jobMenuItemFallDelay;
        }
        yield return risingTask.Exec();
        // Raises the top insertion point by the same step the rows moved.
        _yOffset += fallingDis;
        CheckScrollView(_items.Count);
    }

    private IEnumerator AddOneItemCoroutine(JobMenuItemBase baseItem, string id, bool isInTop)
    {
        if (!isInTop)
        {
            yield return RiseAllJobItemsCoroutine();
        }
        // Counts the incoming row before it is in _items, so the scroll check matches the list
        // after the insertion.
        CheckScrollView(_items.Count + 1);
        // Named from the count before insertion, for example "Job 3" for the fourth row.
        baseItem.gameObject.name = "Job " + _items.Count;
        Utils.AddChildAndReset(scrollView.gameObject, baseItem.gameObject);
        baseItem.transform.localPosition = new Vector3(0, -1000, 0);
        var anchor = baseItem.gameObject.GetComponent<GUIAnchor>();
        var posY = isInTop ? _yOffset : 0.0f;
        // Starts one row width to the left of its target x of 0 and slides in at posY, which is
        // _yOffset when inserted on top and 0 otherwise.
        anchor.Position = new Vector2(-anchor.Size.x, posY);
        this._items.Add(id, baseItem);
        baseItem.gameObject.SetActive(true);
        BaseAnimation jobOpeningAnim = new GUIAnchorSlideAnimation(anchor, anchor.Position, new Vector2(0, posY), jobMenuItemSlideInDuration);
        if (isInTop)
        {
            // Advanced before the slide is awaited, so the next top row takes the next step; with
            // height 60 and yInterval 10, rows land at 0, 70 and 140.
            _yOffset += anchor.Size.y + yInterval;
        }
        yield return jobOpeningAnim.DoAnimation();
    }

    /// <summary>
    /// On the first call this only queues the rebuild and returns without waiting for it; later
    /// calls play the base opening animation.
    /// </summary>
    public override IEnumerator OpeningAnimation()
    {
        if (_firstTimeOpened)
        {
            var animTask = new UIAnimTask(UIAnimTask.UIAnimType.JobAddRemoved);
            animTask.animTask = OpeningAnimationCo();
            animTask.checkConflictHandler = (para) => { return UIAnimTask.UIAnimConflictType.Queue; };
            App.UIAnimMgr.StartAnim(animTask);
        }
        else
        {
            yield return base.OpeningAnimation();
        }
    }

    private IEnumerator OpeningAnimationCo()
    {
        // Reset before the template check, so it is 0 even when the coroutine exits early.
        _yOffset = 0;
        if (jobMenuItemTemplate == null)
        {
            yield break;
        }
        //Cleaning
        foreach (var jobItem in _items.Values)//delete all jobs 
        {
            // Existing rows are destroyed and forgotten, so the list is rebuilt purely from
            // _prompts and _jobs.
            NGUITools.Destroy(jobItem.gameObject);
        }
        _items.Clear();
        //Animation
        var jobComeInTask = new MultiTask();
        // Each prompt item is built from the stored prompts without adding to _prompts again.
        foreach (var prompt in this._prompts)
        {
            // Every row here is inserted on top with the same 0.1 s delay; the prompt sub-tasks
            // are added before the job sub-tasks.
            var delayTask = new DelayTask(AddOnePromptItemCoroutine(prompt, true), 0.1f);
            jobComeInTask.AddSubTask(delayTask);
        }
        foreach (var job in this._jobs)
        {
            var delayTask = new DelayTask(AddOneJobItemCoroutine(job), 0.1f);
            jobComeInTask.AddSubTask(delayTask);
        }
        yield return jobComeInTask.Exec();
        // Cleared only after all rows have entered, so an open that comes before then queues
        // another rebuild.
        _firstTimeOpened = false;
    }

    #endregion

    #region work logic of the scroll view
    /// <summary>
    /// Scrolling turns on only when the row count exceeds clipCount; with the default of 3, a
    /// fourth row enables it.
    /// </summary>
    void CheckScrollView(int itemCount)
    {
        EnableScrollView(itemCount > clipCount);
    }

    void EnableScrollView(bool val)
    {
        // Toggles the parent's BoxCollider, the scroll view, its scrollbars and the panel's soft
        // clipping together; with clipping set to None the rows are drawn unclipped.
        scrollView.transform.parent.GetComponent<BoxCollider>().enabled = val;
        scrollView.enabled = val;
        scrollView.UpdateScrollbars();
        scrollView.GetComponent<UIPanel>().clipping = val ? UIDrawCall.Clipping.SoftClip : UIDrawCall.Clipping.None;
    }
    #endregion
}
