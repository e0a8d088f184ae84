// Stand-in for Unity's UnityAction: the parameterless callback type of UnityEvent.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
