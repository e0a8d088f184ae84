/*
 * Keeps a static map from property key to callbacks. OnPropChanged with no delay calls them at
 * once over a copy of the list, guarding each call. With a delay it starts a coroutine on a
 * hidden, persistent DelayedNotifier, which waits and then calls OnPropChanged again with zero
 * delay to do the dispatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Views bind to named model properties and are told the new value when the model reports a
    /// change. A change reported with a delay reaches the views that many seconds later on the
    /// game clock, e.g. when a flying item lands.
    /// </summary>
    public static class ModelBinder
    {
        /// <summary>
        /// Duplicates are allowed. Unlike EventManager, a list emptied by UnbindProp stays in the
        /// map.
        /// </summary>
        private static readonly Dictionary<string, List<Action<object>>> _bindings = new Dictionary<string, List<Action<object>>>();
        private static DelayedNotifier _notifier;

        public static void BindProp(string propKey, Action<object> onChanged)
        {
            List<Action<object>> callbacks;
            if (!_bindings.TryGetValue(propKey, out callbacks))
            {
                callbacks = new List<Action<object>>();
                _bindings.Add(propKey, callbacks);
            }
            callbacks.Add(onChanged);
        }

        public static void UnbindProp(string propKey, Action<object> onChanged)
        {
            List<Action<object>> callbacks;
            if (_bindings.TryGetValue(propKey, out callbacks))
            {
                callbacks.Remove(onChanged);
            }
        }

        public static void OnPropChanged(string propKey, object value = null, float delay = 0f)
        {
            // A delay of 0 or less dispatches now. A delay of 0.5 waits half a second of scaled
            // time, so a timeScale of 0 holds the change back.
            if (delay > 0f)
            {
                // Made on the first delayed change only and kept across scene loads, so pending
                // changes survive a load. Unity's null check also recreates it if it was
                // destroyed.
                if (_notifier == null)
                {
                    GameObject go = new GameObject("ModelBinder");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _notifier = go.AddComponent<DelayedNotifier>();
                }
                _notifier.StartCoroutine(_notifier.Notify(propKey, value, delay));
                return;
            }
            List<Action<object>> callbacks;
            if (!_bindings.TryGetValue(propKey, out callbacks))
            {
                return;
            }
            // The copy lets callbacks bind or unbind during the dispatch without breaking the
            // loop; such changes apply from the next report.
            foreach (Action<object> callback in callbacks.ToArray())
            {
                try
                {
                    callback(value);
                }
                catch (Exception e)
                {
                    MTDebug.LogError("ModelBinder: " + propKey + " listener failed: " + e);
                }
            }
        }

        private class DelayedNotifier : MonoBehaviour
        {
            public IEnumerator Notify(string propKey, object value, float delay)
            {
                yield return new WaitForSeconds(delay);
                // Called without a delay, so this dispatches instead of rescheduling. The bindings
                // are read now, not when the change was reported.
                OnPropChanged(propKey, value);
            }
        }
    }
}
