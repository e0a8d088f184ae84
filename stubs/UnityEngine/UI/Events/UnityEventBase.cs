// Stand-in for Unity's UnityEventBase: the listener list shared by every UnityEvent; listeners fire in order and one that throws is logged without stopping the rest.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        // The listeners that the scene or prefab file holds (added outside any running script), as against those the game adds as it runs.
        private readonly List<Delegate> _persistent = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call == null)
                return;
            _listeners.Add(call);
            if (ScriptMessages.Running == 0)
                _persistent.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _listeners.RemoveAll(d => d.Equals(call));
            _persistent.RemoveAll(d => d.Equals(call));
        }

        // Instantiate's copy keeps each persistent listener that calls into the copied hierarchy, bound to its counterpart in the copy, as Unity does.
        internal void CopyCalls(UnityEventBase from, IDictionary<Object, Object> map)
        {
            foreach (Delegate call in from._persistent)
            {
                Object target = call.Target as Object;
                Object counterpart;
                if (target != null && map.TryGetValue(target, out counterpart))
                {
                    Delegate copy = Delegate.CreateDelegate(call.GetType(), counterpart, call.Method);
                    _listeners.Add(copy);
                    _persistent.Add(copy);
                }
            }
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
            _persistent.Clear();
        }

        protected void InvokeCalls(Action<Delegate> invoke)
        {
            foreach (Delegate listener in _listeners.ToArray())
            {
                ScriptMessages.Running++;
                try
                {
                    invoke(listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    ScriptMessages.Running--;
                }
            }
        }
    }
}
