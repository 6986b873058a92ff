/*
 * Routes events from the global event manager to per-id handlers, and gives game states a
 * lifecycle on top of that routing. A state registers handlers through AddListener, receives
 * OnEvent calls for those ids, and drops every registration when Destroy calls ClearListener.
 * GStatus expects Init with its manager first, then Enter and Exit around each switch, and Destroy
 * last; each step forwards to an overridable hook.
 */
using System.Collections.Generic;
using EventKit;

public class GBaseStatus : EventKit.IEventListener
{

    /// <summary>
    /// One handler per event id. ClearListener unregisters these same keys, so the map and the
    /// manager's registrations stay in step.
    /// </summary>
    private Dictionary<EventId, EventHandler> _router = new Dictionary<EventId, EventHandler>();

    protected void AddListener(EventId eventId, EventHandler handler)
    {
        Utils.AssertNotNull(handler);
        Utils.AssertNotNull(_router.ContainsKey(eventId) == false);
        _router.Add(eventId, handler);
        App.EventMgr.Register(eventId, this);
    }

    protected void ClearListener()
    {
        foreach (var kvp in _router)
        {
            App.EventMgr.Remove(kvp.Key, this);
        }
        _router.Clear();
    }

    public void OnEvent(EventId eventId, object param)
    {
        if (_router.ContainsKey(eventId))
        {
            _router[eventId](param);
        }
        else
        {
            DebugLogger.LogError("#Module Got An Event that it didn't interest");
        }
    }
}

public abstract class GStatus : GBaseStatus
{
    public abstract GStatusId StatusId { get; }

    protected GStatusMgr mStatusMgr = null;

    protected GStatus() { }

    public void Init(GStatusMgr mgr)
    {
        mStatusMgr = mgr;
        OnInit();
    }

    public void Exit(GStatusId newStatusId)
    {
        OnExit(newStatusId);
    }

    public void Enter(GStatusId lastStatusId, object param = null)
    {
        OnEnter(lastStatusId, null);
    }

    public void Destroy()
    {
        ClearListener();
        OnDestroy();
    }

    public virtual void OnInit() { }

    public virtual void OnDestroy() { }

    public virtual void OnExit(GStatusId newStatusId) { }

    public virtual void OnEnter(GStatusId lastStatusId, object param = null) { }

    public virtual void Update() { }
}
