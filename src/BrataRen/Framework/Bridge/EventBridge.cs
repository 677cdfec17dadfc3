using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Bridge
{
    /// <summary>
    /// Static publish/subscribe keyed by an event enum; the payload is a name/value dictionary.
    /// </summary>
    public static class EventBridge<T>
    {
        static readonly Dictionary<T, List<Action<Dictionary<string, object>>>> _listeners = new Dictionary<T, List<Action<Dictionary<string, object>>>>();

        public static void AddListener(T evt, Action<Dictionary<string, object>> handler)
        {
            List<Action<Dictionary<string, object>>> list;
            if (!_listeners.TryGetValue(evt, out list))
            {
                list = new List<Action<Dictionary<string, object>>>();
                _listeners.Add(evt, list);
            }
            list.Add(handler);
        }

        public static void RemoveListener(T evt, Action<Dictionary<string, object>> handler)
        {
            List<Action<Dictionary<string, object>>> list;
            if (_listeners.TryGetValue(evt, out list))
            {
                list.Remove(handler);
            }
        }

        /// <summary>
        /// Runs the listeners registered at the time of the call, so a listener may add or remove others.
        /// </summary>
        public static void PublishEvent(T evt, Dictionary<string, object> parameters = null)
        {
            List<Action<Dictionary<string, object>>> list;
            if (_listeners.TryGetValue(evt, out list))
            {
                foreach (var handler in list.ToArray())
                {
                    handler(parameters);
                }
            }
        }
    }
}
