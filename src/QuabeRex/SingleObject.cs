using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace QuabeRex
{
    /// <summary>
    /// Finds the one object of a type in the loaded scenes. The object found is remembered until
    /// it is destroyed; null when there is none.
    /// </summary>
    public static class SingleObject
    {
        private static readonly Dictionary<Type, Object> _found = new Dictionary<Type, Object>();

        public static T Get<T>() where T : Object
        {
            Object obj;
            if (_found.TryGetValue(typeof(T), out obj) && obj != null)
            {
                return (T)obj;
            }
            T result = Object.FindObjectOfType<T>();
            if (result != null)
            {
                _found[typeof(T)] = result;
            }
            else
            {
                _found.Remove(typeof(T));
            }
            return result;
        }
    }
}
