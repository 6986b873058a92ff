/*
 * A task that wraps one UI animation coroutine together with a type, a conflict-check handler with
 * its parameter, and optional completion and interrupt hooks. Exec runs the coroutine and then
 * calls the completion callback once. Interrupt does anything only when an interrupt handler is
 * set: it interrupts every listed animation, runs the handler, and then resets those animations.
 */
using System.Collections.Generic;
using System.Collections;
using System;

public class UIAnimTask : Task
{
    public delegate UIAnimConflictType CheckConflictHandler(object conflictPara);
    public delegate IEnumerator InterruptHandler();

    public IEnumerator animTask;
    public UIAnimType animType;
    public CheckConflictHandler checkConflictHandler;
    public object conflictPara;
    public Action<UIAnimTask> completeCallback;
    public InterruptHandler interruptHandler;
    public List<BaseAnimation> anims = new List<BaseAnimation>();

    /// <summary>
    /// This constructor leaves animTask null, so it has to be set before Exec runs.
    /// </summary>
    public UIAnimTask(UIAnimType animType)
    {
        this.animType = animType;
    }

    public UIAnimTask(UIAnimType animType, IEnumerator animTask, CheckConflictHandler checkConflictHdl = null, object conflictPara = null)
    {
        this.animTask = animTask;
        this.animType = animType;
        this.checkConflictHandler = checkConflictHdl;
        this.conflictPara = conflictPara;
    }

    public override IEnumerator Exec()
    {
        yield return this.animTask;
        if (this.completeCallback != null)
        {
            // The callback is cleared before it is invoked, so a repeated Exec, or a call made
            // from inside the callback, does not fire it a second time.
            Action<UIAnimTask> callback = this.completeCallback;
            this.completeCallback = null;
            callback(this);
        }
    }

	public IEnumerator Interrupt()
	{
		if(interruptHandler != null) {
            foreach (var anim in anims)
                anim.Interrupt();

			yield return interruptHandler();

            foreach (var anim in anims)
                anim.Reset();
		}
    }

    public enum UIAnimType
    {
        ConsoleMenuMarchTeamRaiseUp,
		OpenCityInfoView,
		TroopTrainingContent,
        JobAddRemoved
    }

    public enum UIAnimConflictType
    {
        None,
        Queue,
        InterrputAndInsert,
        Reject
    }
}
