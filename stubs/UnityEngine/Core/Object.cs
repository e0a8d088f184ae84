// Stand-in for Unity's Object: names, instance ids, null-equality once destroyed, and the static Instantiate/Destroy/Find family.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;
        private int _instanceId = Interlocked.Increment(ref _nextInstanceId);
        private string _name = "";

        internal bool IsDestroyed { get; set; }

        public string name
        {
            get { return NameValue; }
            set { NameValue = value; }
        }

        internal virtual string NameValue
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.IsDestroyed;
            bool yNull = (object)y == null || y.IsDestroyed;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = Interlocked.Increment(ref _nextInstanceId);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
                EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// For a target below the root, this stub moves its topmost ancestor without a message,
        /// while Unity logs a warning that DontDestroyOnLoad only works for root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
            if (go != null)
                SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        /// <summary>
        /// Unity gives the clone the original's world position and rotation. This stub, with no
        /// parent and inWorldSpace false, copies only the source's local values, so the clone lands
        /// elsewhere when the source has a parent.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in SceneManagement.SceneManager.LiveObjects(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in SceneManagement.SceneManager.LiveObjects(typeof(T)))
                found.Add((T)o);
            return found.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(SceneManagement.SceneManager.LiveObjects(type)).ToArray();
        }
    }
}
