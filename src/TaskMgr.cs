using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, and runs actions queued from other threads
/// on the main thread in its Update.
/// </summary>
public class TaskMgr : MonoBehaviour
{
    private Queue<Action> _mainThreadTasks = new Queue<Action>();
    private object _mainThreadLock = new object();

    public Coroutine Exec(IEnumerator task)
    {
        return StartCoroutine(Task.Recursion(task));
    }

    /// <summary>
    /// onCompleted runs right after task finishes; it does not run if the task is stopped.
    /// </summary>
    public Coroutine Exec(IEnumerator task, Action onCompleted)
    {
        return StartCoroutine(Task.Recursion(Task.Append(task, onCompleted)));
    }

    public Coroutine Exec(Task task)
    {
        return Exec(task.Exec());
    }

    /// <summary>
    /// Safe to call from any thread; the actions run in queue order on the next Update.
    /// </summary>
    public void AddMainThreadTasks(Action action)
    {
        lock (_mainThreadLock)
        {
            _mainThreadTasks.Enqueue(action);
        }
    }

    /// <summary>
    /// Stops every running coroutine and drops the queued main-thread actions.
    /// </summary>
    public void ClearAllTasks()
    {
        StopAllCoroutines();
        lock (_mainThreadLock)
        {
            _mainThreadTasks.Clear();
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (_mainThreadLock)
            {
                if (_mainThreadTasks.Count == 0)
                    break;
                action = _mainThreadTasks.Dequeue();
            }
            if (action != null)
                action();
        }
    }
}
