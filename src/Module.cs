/*
 * A MonoBehaviour that routes events from App.EventMgr to one handler per event id. It registers
 * itself with the manager for each id it adds and unregisters all of them on OnRemove. The
 * finalizer logs an error for any module that was never removed.
 */
using UnityEngine;
using System.Collections.Generic;
using EventKit;

public class Module : MonoBehaviour, IEventListener {
    private bool _removed;

    private Dictionary<EventId, EventHandler> _router = new Dictionary<EventId, EventHandler>();
    public Module() {
        
    }

    public virtual void OnRegister() {
        // do nothing here
    }

    protected void AddListener(EventId eventId, EventHandler handler) {
        Utils.AssertNotNull(handler);
        // A second handler for the same id is refused with an error, and the original is kept.
        if (_router.ContainsKey(eventId)) {
            DebugLogger.LogError("#Module Should Not Add Two Listener for One Event");
            return;
        }

        _router.Add(eventId, handler);

        App.EventMgr.Register(eventId, this);
    }

    protected void RmListener(EventId eventId) {
        if (!_router.ContainsKey(eventId)) {
            DebugLogger.LogError("#Module Rm a Listener that didn't Add");
            return;
        }

        _router.Remove(eventId);

        App.EventMgr.Remove(eventId, this);
    }

    protected bool HasListener(EventId eventId) {
        return _router.ContainsKey(eventId);
    }

    protected void ClearListener() {
        if (_router != null) {
            foreach (KeyValuePair<EventId, EventHandler> kv in _router) {
                App.EventMgr.Remove(kv.Key, this);
            }

            _router.Clear();
            // After clearing, the router is set to null; OnRemove guards with _removed, so this
            // runs once.
            _router = null;
        }
    }

    //IEventListener
    public virtual void OnEvent(EventId eventId, object param) {
        if (_router.ContainsKey(eventId)) {
            _router[eventId].Invoke(param);
        }else {
            DebugLogger.LogError("#Module Got An Event that it didn't interest");
        }
    }

    public virtual void OnRemove() {
        if (!_removed) {
            _removed = true;
            ClearListener();
        }
    }

    /// <summary>
    /// Runs when the garbage collector finalizes the object, not on Unity destroy, and reports only
    /// modules whose OnRemove never ran.
    /// </summary>
    ~Module() {
        if (!_removed) {
            DebugLogger.LogError(this.GetType() + " didn't remove before destruct!!!");
        }
    }
}
