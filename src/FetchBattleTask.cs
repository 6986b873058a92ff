/*
 * Asks BattleProxy for the battle running at one tile and keeps the coroutine alive until the
 * first of three outcomes: a failure, the battle data, or an optional interrupt event. Whichever
 * comes first sets isInterrupted, and the wrappers drop any later callback, so onFail or onData
 * runs at most once. The event listener is registered in the constructor and must be released with
 * Dispose, unless OnEvent has already removed it.
 */
using UnityEngine;
using System.Collections;
using System;
using proto_structs;

public class FetchBattleTask : Task, EventKit.IEventListener, IDisposable
{
    public FetchBattleTask(FetchBattleTask.Arg arg)
    {
        this.arg = arg;
        Utils.AssertNotNull(App.EventMgr);
        // A default EventId means there is no interrupt event, so nothing is registered.
        if (arg.interruptedEventId != default(EventId))
        {
            App.EventMgr.Register(arg.interruptedEventId, this);
            isRegistered = true;
        }
    }

    //---------------------------------------------------------------------------
    public override IEnumerator Exec()
    {
        var onFailWrapper = new SocketMgr.FailCallbak(()=> {
            // A failure ends the task whether or not onFail is set.
            if (isInterrupted)
            {
                return;
            }
            if (null != arg.onFail)
            {
                arg.onFail();
            }
            isInterrupted = true;
        });

        var onDataWrapper = new BattleProxy.OnBattleDataCallback((RpBattleInfo bi)=> {
            if (isInterrupted)
            {
                return;
            }
            if (null != arg.onData)
            {
                arg.onData(bi);
            }
            isInterrupted = true;
        });

        // The default delay of -1 skips the wait. An interrupt during the wait does not stop the
        // request: the loop below just ends at once, and its callbacks are ignored.
        if (arg.delay > 0)
        {
            yield return new WaitForSeconds(arg.delay);
        }
        App.ProxyMgr.BattleProxy.GetBattleRunningAtTile(arg.x, arg.y, onFailWrapper, onDataWrapper);

        // Polled once per frame, with no timeout here.
        while (!isInterrupted)
        {
            yield return null;
        }
    }

    //---------------------------------------------------------------------------
    public void Dispose()
    {
        if (isRegistered)
        {
            App.EventMgr.Remove(arg.interruptedEventId, this);
        }
    }

    //---------------------------------------------------------------------------
    public void OnEvent(EventId eventId, System.Object param)
    {
        Utils.Assert(isRegistered && eventId == arg.interruptedEventId);
        isInterrupted = true;
        // Clearing isRegistered here keeps Dispose from removing the listener a second time.
        App.EventMgr.Remove(arg.interruptedEventId, this);
        isRegistered = false;
    }

    //---------------------------------------------------------------------------
    bool isInterrupted;
    bool isRegistered;
    FetchBattleTask.Arg arg;

    //---------------------------------------------------------------------------
    public class Arg
    {
        /// optional
        public float delay = -1;
        /// optional
        public EventId interruptedEventId;
        public SocketMgr.FailCallbak onFail;
        public BattleProxy.OnBattleDataCallback onData;
        public int x;
        public int y;
    }
}
