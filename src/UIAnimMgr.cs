/*
 * Schedules UIAnimTasks per animType. curTasks holds the running tasks and tasks holds the waiting
 * ones. StartAnim asks each running task's checkConflictHandler whether a new task runs alongside,
 * waits in the queue, replaces the running ones, or is dropped. When a tracked task completes,
 * TaskCompleteCallback removes it and starts the next queued task. A per-type flag blocks
 * StartAnim from placing a second task of a type while one is being placed, including across the
 * InterruptAndExeNew coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnimMgr
{
	//动画任务队列，根据各动画的类型，将其分布到队列当中，一些会冲突的动画分布在同一个队列当中，不冲突则可以进行分开管理
	public Dictionary<UIAnimTask.UIAnimType,Queue<UIAnimTask>> tasks = new Dictionary<UIAnimTask.UIAnimType, Queue<UIAnimTask>>();

	//当前动画任务队列，记录当前正在进行的动画任务队列，当新的动画任务到来，
	//依次遍历队列当中的任务，如果无冲突则加入到队列当中，
	//如果冲突则根据冲突的优先级执行相应的冲突处理任务，执行完成后，再将任务推入动画任务队列
	public Dictionary<UIAnimTask.UIAnimType,List<UIAnimTask>> curTasks = new Dictionary<UIAnimTask.UIAnimType, List<UIAnimTask>>();

    private object _animQueueLock = new object();

    /// <summary>
    /// True while a new task of that type is being placed. Every branch of StartAnim clears it,
    /// except interrupt-and-insert, where ExeTask clears it after the interruption finishes.
    /// </summary>
    private Dictionary<UIAnimTask.UIAnimType, bool> _handlingNewTasksFlags = new Dictionary<UIAnimTask.UIAnimType, bool>();
	
	public void ResetFlags()
	{
		_handlingNewTasksFlags.Clear();
	}

	/// <summary>
	/// Drops all running and queued bookkeeping without interrupting anything.
	/// </summary>
	public void DoCleanUp()
	{
		curTasks.Clear();
		tasks.Clear();
		ResetFlags();
	}
	
    public void StartAnim(UIAnimTask task)
    {
        // Tasks arriving while the same type is mid-placement are ignored outright.
        if (_handlingNewTasksFlags.ContainsKey(task.animType))
        {
            if(_handlingNewTasksFlags[task.animType])
                return;   
        }
		if(_handlingNewTasksFlags.ContainsKey(task.animType))
        {
            _handlingNewTasksFlags[task.animType] = true;
        }
        else
        {
            _handlingNewTasksFlags.Add(task.animType,true);
        }

		if(curTasks.ContainsKey(task.animType) && curTasks[task.animType].Count > 0)
		{
			UIAnimTask.UIAnimConflictType conflictType = UIAnimTask.UIAnimConflictType.None;
			// conflictType keeps the last returned value, so a task without a handler reuses the
			// previous answer. The loop stops at the first Queue, InterruptAndInsert or Reject.
			foreach (var curTask in curTasks[task.animType])
			{
				if (curTask.checkConflictHandler != null)
				{
					conflictType = curTask.checkConflictHandler(task.conflictPara);
				}
				if (conflictType == UIAnimTask.UIAnimConflictType.Queue)
				{
					EnqueueTask(task);
					_handlingNewTasksFlags[task.animType] = false;
					break;
				}
				else if (conflictType == UIAnimTask.UIAnimConflictType.InterrputAndInsert)
				{
					App.TaskMgr.Exec(InterruptAndExeNew(task));
					break;
				}
				else if (conflictType == UIAnimTask.UIAnimConflictType.Reject)
				{
					_handlingNewTasksFlags[task.animType] = false;
					break;
				}
			}
			// If every running task answered None, the new task runs alongside them. It does not
			// enter curTasks and gets no completeCallback, so conflict checks and queue promotion
			// never see it.
			if (conflictType == UIAnimTask.UIAnimConflictType.None)
			{
				_handlingNewTasksFlags[task.animType] = false;
				App.TaskMgr.Exec(task);
			}
		}
		else
		{
			ExeTask(task);
		}
    }


	/// <summary>
	/// Interrupts all running tasks of the type in parallel, waits for them all, then clears them
	/// and runs the new task.
	/// </summary>
	IEnumerator InterruptAndExeNew(UIAnimTask task)
	{
		var interruptTask = new MultiTask();
		if (curTasks.ContainsKey(task.animType))
		{
			foreach (var curTask in curTasks[task.animType])
			{
				interruptTask.AddSubTask(curTask.Interrupt());
			}
		}
		yield return interruptTask.Exec();

		if (curTasks.ContainsKey(task.animType))
		{
			curTasks[task.animType].Clear();
		}

		ExeTask(task);
	}

    /// <summary>
    /// Registers the task as running, ends the placement phase, and hooks completion so the queue
    /// advances.
    /// </summary>
    private void ExeTask(UIAnimTask task)
    {
		if(!curTasks.ContainsKey(task.animType))
		{
			curTasks.Add(task.animType, new List<UIAnimTask>());
		}

		curTasks[task.animType].Add(task);

		_handlingNewTasksFlags[task.animType] = false;

        task.completeCallback = TaskCompleteCallback;
	    App.TaskMgr.Exec(task);
    }

    private void EnqueueTask(UIAnimTask task)
    {
        lock (_animQueueLock)
        {
			if(!tasks.ContainsKey(task.animType))
			{
				tasks.Add(task.animType,new Queue<UIAnimTask>());
			}

	        // The callback is set at enqueue time, so the task advances the queue whenever it
	        // later finishes.
	        task.completeCallback = TaskCompleteCallback;
	        tasks[task.animType].Enqueue(task);
        }
    }


	private void DequeueTask(UIAnimTask.UIAnimType animType)
	{
        lock (_animQueueLock)
        {
			if(tasks.ContainsKey(animType) && tasks[animType].Count > 0)
			{
				var task = tasks[animType].Dequeue();
				ExeTask(task);
			}
        }
	}
	
	/// <summary>
	/// Removes the finished task and promotes at most one queued task of the same type.
	/// </summary>
	private void TaskCompleteCallback(UIAnimTask task)
	{
		if(curTasks.ContainsKey(task.animType))
		{
			curTasks[task.animType].Remove(task);
		}
		if(tasks.ContainsKey(task.animType) && tasks[task.animType].Count > 0)
		{
			DequeueTask(task.animType);
		}
	}

	/// <summary>
	/// Runs each running task's interruptHandler, then each queued task's, one after another, and
	/// then empties both collections. ToArray snapshots each collection so handlers can alter the
	/// originals.
	/// </summary>
	public IEnumerator InterruptAllOfKind(UIAnimTask.UIAnimType animType)
	{
        lock (_animQueueLock)
        {
            if (curTasks.ContainsKey(animType))
            {
                foreach (var curTask in curTasks[animType].ToArray())
                {
                    if (curTask.interruptHandler != null)
                        yield return curTask.interruptHandler();
                }
                curTasks[animType].Clear();
            }
            if (tasks.ContainsKey(animType))
            {
                foreach (var task in tasks[animType].ToArray())
                {
                    if (task.interruptHandler != null)
                        yield return task.interruptHandler();
                }
                tasks[animType].Clear();
            }
        }

	}
}
