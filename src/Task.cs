using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Where a task stands. Only tasks that report a result (uploads) move it on.
/// </summary>
public enum TaskState
{
    Ready,
    Running,
    Done,
    Failed,
}

/// <summary>
/// A unit of work run as a coroutine through App.TaskMgr, plus the coroutine helpers the game uses.
/// </summary>
public abstract class Task
{
    /// <summary>
    /// Task.TaskState.X names the same values as the top-level TaskState.
    /// </summary>
    public static class TaskState
    {
        public const global::TaskState Ready = global::TaskState.Ready;
        public const global::TaskState Running = global::TaskState.Running;
        public const global::TaskState Done = global::TaskState.Done;
        public const global::TaskState Failed = global::TaskState.Failed;
    }

    private global::TaskState _state = global::TaskState.Ready;
    public global::TaskState State
    {
        get { return _state; }
        protected set { _state = value; }
    }

    public abstract IEnumerator Exec();

    /// <summary>
    /// Flattens nested enumerators: a yielded IEnumerator (a WWW or other CustomYieldInstruction
    /// too) runs in place, so the result can also be stepped by hand with MoveNext. Any other
    /// yielded value is handed on to the caller.
    /// </summary>
    public static IEnumerator Recursion(IEnumerator root)
    {
        if (root == null)
            yield break;

        var stack = new System.Collections.Generic.Stack<IEnumerator>();
        stack.Push(root);
        while (stack.Count > 0)
        {
            IEnumerator top = stack.Peek();
            if (!top.MoveNext())
            {
                stack.Pop();
                continue;
            }

            object cur = top.Current;
            IEnumerator nested = cur as IEnumerator;
            if (nested != null)
            {
                stack.Push(nested);
                continue;
            }

            yield return cur;
        }
    }

    /// <summary>
    /// Waits the given seconds of game time, one frame at a time.
    /// </summary>
    public static IEnumerator Wait(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
            yield return null;
    }

    public static IEnumerator WaitForFrames(int frames)
    {
        for (int i = 0; i < frames; ++i)
            yield return null;
    }

    /// <summary>
    /// Runs task, then calls after.
    /// </summary>
    public static IEnumerator Append(IEnumerator task, Action after)
    {
        yield return task;
        if (after != null)
            after();
    }
}
