using System.Collections.Generic;

namespace EventKit
{
    /// <summary>
    /// Handler for one event; param is whatever the poster passed.
    /// </summary>
    public delegate void EventHandler(object param);

    public interface IEventListener
    {
        void OnEvent(EventId eventId, object param);
    }

    /// <summary>
    /// Routes posted events to the listeners registered for their id, in registration order.
    /// </summary>
    public class EventMgr
    {
        public delegate void PostDelegate(EventId eventId, object param);

        /// <summary>
        /// Sees every posted event before the listeners do.
        /// </summary>
        public event PostDelegate PostHandler;

        private Dictionary<EventId, List<IEventListener>> _listeners = new Dictionary<EventId, List<IEventListener>>();

        /// <summary>
        /// A listener registered twice for one id still gets the event once.
        /// </summary>
        public void Register(EventId eventId, IEventListener listener)
        {
            Utils.AssertNotNull(listener);
            List<IEventListener> list;
            if (!_listeners.TryGetValue(eventId, out list))
            {
                list = new List<IEventListener>();
                _listeners.Add(eventId, list);
            }
            if (!list.Contains(listener))
                list.Add(listener);
        }

        public void Remove(EventId eventId, IEventListener listener)
        {
            List<IEventListener> list;
            if (_listeners.TryGetValue(eventId, out list))
            {
                list.Remove(listener);
                if (list.Count == 0)
                    _listeners.Remove(eventId);
            }
        }

        /// <summary>
        /// Listeners may register or remove during the dispatch; one removed by an earlier listener
        /// of the same post is skipped.
        /// </summary>
        public void Post(EventId eventId, object param = null)
        {
            if (PostHandler != null)
                PostHandler(eventId, param);

            List<IEventListener> list;
            if (!_listeners.TryGetValue(eventId, out list))
                return;

            IEventListener[] snapshot = list.ToArray();
            foreach (IEventListener listener in snapshot)
            {
                if (list.Contains(listener))
                    listener.OnEvent(eventId, param);
            }
        }

        public void ClearAll()
        {
            _listeners.Clear();
            PostHandler = null;
        }
    }
}
