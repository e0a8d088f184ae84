// Stand-in for Unity's UnityEventBase: the listener list shared by every UnityEvent; listeners fire in order and one that throws is logged without stopping the rest.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                _listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _listeners.RemoveAll(d => d.Equals(call));
        }

        // Instantiate's copy keeps each listener that calls into the copied hierarchy, bound to its counterpart in the copy, as Unity's persistent calls do.
        internal void CopyCalls(UnityEventBase from, IDictionary<Object, Object> map)
        {
            foreach (Delegate call in from._listeners)
            {
                Object target = call.Target as Object;
                Object counterpart;
                if (target != null && map.TryGetValue(target, out counterpart))
                    _listeners.Add(Delegate.CreateDelegate(call.GetType(), counterpart, call.Method));
            }
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        protected void InvokeCalls(Action<Delegate> invoke)
        {
            foreach (Delegate listener in _listeners.ToArray())
            {
                try
                {
                    invoke(listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
