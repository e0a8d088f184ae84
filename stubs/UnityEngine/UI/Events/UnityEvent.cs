// Stand-in for Unity's UnityEvent: a parameterless event whose listeners really fire on Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke() { InvokeCalls(d => ((UnityAction)d)()); }
    }
}
