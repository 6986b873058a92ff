/*
 * A task that waits the given delay through Task.Wait and then yields the wrapped coroutine.
 */
using UnityEngine;
using System.Collections;

public class DelayTask : Task
{
    public DelayTask(System.Collections.IEnumerator delayedTask, float delay = 0f)
    {
        _delayedTask = delayedTask;
        _delay = delay;
    }

    public DelayTask(System.Action delayedAction, float delay) : this(Invoke(delayedAction), delay)
    {
    }

    /// <summary>
    /// The action runs only when this enumerator is first advanced, which is after the delay and
    /// not at construction.
    /// </summary>
    static IEnumerator Invoke(System.Action action)
    {
        action();
        yield break;
    }

    IEnumerator _delayedTask;
    float _delay;
    public override System.Collections.IEnumerator Exec()
    {
        yield return Task.Wait(_delay);
        yield return _delayedTask;
    }
}
