// Stand-in for Unity's GameObject: a named, tagged, activatable node of a scene holding a Transform and other components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";

        internal SceneData Scene;

        /// <summary>
        /// A GameObject made without a name gets an empty name here, while Unity names it "New Game
        /// Object".
        /// </summary>
        public GameObject() : this("")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            SceneManager.AddRoot(this, SceneManager.TargetScene);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal List<Component> Components
        {
            get { return _components; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here, while Unity throws a UnityException when the tag is not
            // defined in the tag manager.
            set { _tag = value; }
        }

        /// <summary>
        /// This stub does no range check, while Unity rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
                EngineLoop.ActiveChanged(this, !was);
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                    SetTransform(new RectTransform());
                return _transform;
            }
            return Attach(componentType);
        }

        internal Component Attach(Type componentType)
        {
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            component._gameObject = this;
            _components.Add(component);
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null)
                EngineLoop.AddBehaviour(script);
            else if (component is IFrameUpdate)
                EngineLoop.AddFrameUpdate((Behaviour)component);
            return component;
        }

        internal void SetTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement.TakeOver(old);
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old.IsDestroyed = true;
        }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, 1);
        }

        private void SendMessage(string methodName, object value, int argCount)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                MethodInfo method = script == null ? null : ScriptMessages.Find(script.GetType(), methodName, argCount);
                if (method != null)
                {
                    received = true;
                    ScriptMessages.Call(script, method, new[] { value });
                }
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T found)
                    return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(this, false, false, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(this, true, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T[] found = GetComponentsInParent<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                    Collect(t.gameObject, false, false, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool children, bool includeInactive, List<T> found)
        {
            foreach (Component c in go._components)
            {
                if (c is T item)
                    found.Add(item);
            }
            if (!children)
                return;
            foreach (Transform child in go._transform.Children)
            {
                if (includeInactive || child.gameObject._activeSelf)
                    Collect(child.gameObject, true, includeInactive, found);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string path = name.Substring(1);
                string first = path.Split('/')[0];
                foreach (GameObject root in SceneManager.AllRoots())
                {
                    if (root.name == first)
                    {
                        GameObject found = FindBelow(root, path.Substring(first.Length));
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
            string head = name.Split('/')[0];
            foreach (GameObject go in SceneManager.AllGameObjects())
            {
                if (go.name == head && go.activeInHierarchy)
                {
                    GameObject found = FindBelow(go, name.Substring(head.Length));
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static GameObject FindBelow(GameObject start, string rest)
        {
            Transform t = rest.Length == 0 ? start.transform : start.transform.Find(rest.Substring(1));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws a UnityException
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in SceneManager.AllGameObjects())
            {
                if (go._tag == tag && go.activeInHierarchy)
                    found.Add(go);
            }
            return found.ToArray();
        }
    }
}
