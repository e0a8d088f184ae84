// Stand-in for Unity's UnityAction<T0>: the one-argument callback type of UnityEvent<T0>.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
