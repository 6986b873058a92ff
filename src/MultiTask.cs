using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs its subtasks side by side, each through App.TaskMgr; Exec finishes when all have finished.
/// </summary>
public class MultiTask
{
    private List<IEnumerator> _subTasks = new List<IEnumerator>();

    /// <summary>
    /// The subtask starts delay seconds after Exec starts.
    /// </summary>
    public void AddSubTask(IEnumerator subTask, float delay = 0f)
    {
        _subTasks.Add(delay > 0f ? Delayed(subTask, delay) : subTask);
    }

    public void AddSubTask(Task subTask)
    {
        AddSubTask(subTask.Exec());
    }

    public void AddSubTask(BaseAnimation anim)
    {
        AddSubTask(anim.DoAnimation());
    }

    static IEnumerator Delayed(IEnumerator subTask, float delay)
    {
        yield return Task.Wait(delay);
        yield return subTask;
    }

    public IEnumerator Exec()
    {
        int running = _subTasks.Count;
        foreach (IEnumerator subTask in _subTasks)
        {
            App.TaskMgr.Exec(subTask, () => { --running; });
        }
        _subTasks.Clear();
        while (running > 0)
            yield return null;
    }
}
