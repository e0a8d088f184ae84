// Stand-in for Unity's UnityEvent<T0>: a one-argument event whose listeners really fire on Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0) { InvokeCalls(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
