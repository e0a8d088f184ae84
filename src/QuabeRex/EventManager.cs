/*
 * Keeps a static map from event name to a list of delegates. Register and Unregister edit that
 * list. ExecuteEvent takes a copy of it through Snapshot and passes each handler whose delegate
 * type fits the call's arguments to Invoke. Handlers are matched by an `as` cast, so a name can
 * carry handlers of several signatures, and a call runs only those of its own shape.
 */
using System;
using System.Collections.Generic;

namespace QuabeRex
{
    /// <summary>
    /// Named events with no, one or two arguments. A handler is called by ExecuteEvent with the
    /// same name and argument types it was registered with; handlers added or removed while an
    /// event runs take effect from the next run, and an exception in one handler is logged
    /// without stopping the others.
    /// </summary>
    public static class EventManager
    {
        /// <summary>
        /// One list per name, kept in registration order. The same delegate may be added twice; it
        /// then runs twice on each execute.
        /// </summary>
        private static readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

        public static void RegisterEvent(string eventName, Action handler)
        {
            Register(eventName, handler);
        }

        public static void RegisterEvent<T>(string eventName, Action<T> handler)
        {
            Register(eventName, handler);
        }

        public static void RegisterEvent<T1, T2>(string eventName, Action<T1, T2> handler)
        {
            Register(eventName, handler);
        }

        public static void UnregisterEvent(string eventName, Action handler)
        {
            Unregister(eventName, handler);
        }

        public static void UnregisterEvent<T>(string eventName, Action<T> handler)
        {
            Unregister(eventName, handler);
        }

        public static void UnregisterEvent<T1, T2>(string eventName, Action<T1, T2> handler)
        {
            Unregister(eventName, handler);
        }

        public static void ExecuteEvent(string eventName)
        {
            foreach (Delegate handler in Snapshot(eventName))
            {
                // A handler registered under this name with arguments fails the cast and is
                // skipped. For example, RegisterEvent<int>("X", h) followed by ExecuteEvent("X")
                // does not call h.
                Action action = handler as Action;
                if (action != null)
                {
                    Invoke(eventName, delegate { action(); });
                }
            }
        }

        public static void ExecuteEvent<T>(string eventName, T arg)
        {
            foreach (Delegate handler in Snapshot(eventName))
            {
                // The cast honours Action's contravariance, so a handler registered as
                // Action<object> also runs for ExecuteEvent<string> on the same name.
                Action<T> action = handler as Action<T>;
                if (action != null)
                {
                    Invoke(eventName, delegate { action(arg); });
                }
            }
        }

        public static void ExecuteEvent<T1, T2>(string eventName, T1 arg1, T2 arg2)
        {
            foreach (Delegate handler in Snapshot(eventName))
            {
                Action<T1, T2> action = handler as Action<T1, T2>;
                if (action != null)
                {
                    Invoke(eventName, delegate { action(arg1, arg2); });
                }
            }
        }

        private static void Register(string eventName, Delegate handler)
        {
            // Null handlers never enter a list, so the execute loops need no null check of their
            // own.
            if (handler == null)
            {
                return;
            }
            List<Delegate> handlers;
            if (!_handlers.TryGetValue(eventName, out handlers))
            {
                handlers = new List<Delegate>();
                _handlers.Add(eventName, handlers);
            }
            handlers.Add(handler);
        }

        private static void Unregister(string eventName, Delegate handler)
        {
            List<Delegate> handlers;
            if (handler != null && _handlers.TryGetValue(eventName, out handlers))
            {
                // List.Remove takes out only the first equal delegate, so a handler registered
                // twice needs two unregister calls.
                handlers.Remove(handler);
                // Dropping an emptied list keeps names with no listeners out of the map. The next
                // Register for that name starts a fresh list.
                if (handlers.Count == 0)
                {
                    _handlers.Remove(eventName);
                }
            }
        }

        private static Delegate[] Snapshot(string eventName)
        {
            List<Delegate> handlers;
            if (_handlers.TryGetValue(eventName, out handlers))
            {
                return handlers.ToArray();
            }
            // An unknown name gives an empty array, so executing an event nobody listens to does
            // nothing.
            return new Delegate[0];
        }

        private static void Invoke(string eventName, Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                MTDebug.LogError("EventManager: handler of " + eventName + " failed: " + e);
            }
        }
    }
}
