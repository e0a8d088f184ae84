// Stand-in for the editor's UnityEventTools: how a scene file's listener gets a fixed argument, e.g. a button that passes its own item to the panel's handler.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            unityEvent.AddArgumentCall(call, argument);
        }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            unityEvent.AddArgumentCall(call, argument);
        }
    }
}
