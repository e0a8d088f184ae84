// Stand-in for Unity's ScriptableObject: a data object outside any scene; CreateInstance runs its Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            ScriptMessages.Send(instance, "Awake");
            ScriptMessages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
