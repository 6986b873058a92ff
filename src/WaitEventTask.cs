/*
 * Finishes once any one of the given events is posted. Exec registers the task as listener for
 * each id and yields one frame at a time until OnEvent flags a match, then removes the task as
 * listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EventKit;

public class WaitEventTask : Task, IEventListener
{
    private bool isFinished = false;
    private List<EventId> eventIds = new List<EventId>();

    /// <summary>
    /// With no ids the task never finishes, because nothing can set isFinished.
    /// </summary>
    public WaitEventTask(params EventId[] ids)
    {
        eventIds.AddRange(ids);
    }

    public override IEnumerator Exec()
    {
        RegisterListeners();
        while (!isFinished)
        {
            yield return null;
        }
        UnregisterListeners();
    }

    void RegisterListeners()
    {
        foreach (EventId id in eventIds)
        {
            App.EventMgr.Register(id, this);
        }
    }

    void UnregisterListeners()
    {
        foreach (EventId id in eventIds)
        {
            App.EventMgr.Remove(id, this);
        }
    }

    public void OnEvent(EventId eventId, object param)
    {
        // Only the flag is set here; Exec removes the listeners when it next resumes.
        if (eventIds.Contains(eventId))
        {
            isFinished = true;
        }
    }
}
