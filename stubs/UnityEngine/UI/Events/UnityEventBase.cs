// Stand-in for Unity's UnityEventBase: the listener list shared by every UnityEvent; listeners fire in order and one that throws is logged without stopping the rest.
using System;
using System.Collections.Generic;
using System.Reflection;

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

        // A scene file's call whose method takes an argument fixed in the file.
        private class ArgumentCall
        {
            public Delegate call;
            public object argument;

            public void Invoke()
            {
                call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, new object[] { argument }, null);
            }

            // A copy keeps the call, with its target and argument taken to their counterparts where they are in the copied hierarchy.
            public Action CopyFor(IDictionary<Object, Object> map)
            {
                Object target = (Object)call.Target;
                Object mapped;
                Object objectArgument = argument as Object;
                ArgumentCall copy = new ArgumentCall { argument = objectArgument != null && map.TryGetValue(objectArgument, out mapped) ? mapped : argument };
                copy.call = map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call;
                return copy.Invoke;
            }
        }

        internal void AddArgumentCall(Delegate call, object argument)
        {
            Action invoke = new ArgumentCall { call = call, argument = argument }.Invoke;
            _listeners.Add(invoke);
            _persistent.Add(invoke);
        }

        // Instantiate's copy keeps each persistent listener that calls into the copied hierarchy, bound to its counterpart in the copy, as Unity does.
        internal void CopyCalls(UnityEventBase from, IDictionary<Object, Object> map)
        {
            foreach (Delegate call in from._persistent)
            {
                ArgumentCall argumentCall = call.Target as ArgumentCall;
                Object target = call.Target as Object;
                Object counterpart;
                Delegate copy = null;
                if (argumentCall != null)
                    copy = argumentCall.CopyFor(map);
                else if (target != null && map.TryGetValue(target, out counterpart))
                    copy = Delegate.CreateDelegate(call.GetType(), counterpart, call.Method);
                if (copy != null)
                {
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
                    Action argumentCall = listener as Action;
                    if (argumentCall != null && listener.Target is ArgumentCall)
                        argumentCall();
                    else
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
