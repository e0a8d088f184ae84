// Part of the Unity engine stand-in: Object.Instantiate's copy of a GameObject hierarchy (serialized fields copied, references into the hierarchy remapped) or of an asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 8;

        internal static Object Clone(Object original, Transform parent, bool inWorldSpace)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component component = original as Component;
            GameObject source = original as GameObject ?? (component != null ? component.gameObject : null);
            if (source == null)
                return CloneAsset(original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            EngineLoop.BeginDefer();
            try
            {
                clone = CreateTree(source, null, map);
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                if (inWorldSpace)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                    t.localScale = source.transform.lossyScale;
                }
                if (parent != null)
                    t.SetParent(parent, inWorldSpace);
                foreach (KeyValuePair<Object, Object> pair in map)
                    CopyFields(pair.Key, pair.Value, map);
            }
            finally
            {
                EngineLoop.EndDefer();
            }
            return component != null ? map[component] : clone;
        }

        private static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            ConstructorInfo copyConstructor = type.GetConstructor(new[] { type });
            Object copy = copyConstructor != null ? (Object)copyConstructor.Invoke(new object[] { original }) : original.CloneAsset();
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                ScriptMessages.Send(copy, "Awake");
                ScriptMessages.Send(copy, "OnEnable");
            }
            return copy;
        }

        private static GameObject CreateTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            if (parent != null)
                copy.transform.SetParent(parent, false);
            foreach (Component c in source.Components.ToArray())
            {
                Transform t = c as Transform;
                if (t != null)
                {
                    if (t is RectTransform)
                        copy.SetTransform(new RectTransform());
                    copy.transform.CopyLocal(t);
                    map[t] = copy.transform;
                }
                else
                {
                    Component added = copy.Attach(c.GetType());
                    if (added != null)
                        map[c] = added;
                }
            }
            foreach (Transform child in source.transform.Children.ToArray())
                CreateTree(child.gameObject, copy.transform, map);
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject || from is Transform)
                return;
            Behaviour behaviour = from as Behaviour;
            if (behaviour != null)
                ((Behaviour)to).enabled = behaviour.enabled;
            CopyFields(from, to, from.GetType(), typeof(Behaviour), map, 0);
        }

        private static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || !IsSerializable(field.FieldType))
                        continue;
                    if (!engineType && (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))))
                        continue;
                    field.SetValue(to, CloneValue(field.GetValue(from), field.FieldType, map, depth));
                }
            }
        }

        private static object CloneValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a serializable class stays null in the clone here. Unity's
            // serializer has no null for such fields and gives the clone a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            Object reference = value as Object;
            if (reference != null)
            {
                Object mapped;
                return map.TryGetValue(reference, out mapped) ? mapped : value;
            }
            // Past MaxDepth this stub returns the original value, so the clone and the source
            // share the deeper arrays, lists and objects. Unity's copy never shares instances of
            // plain serializable classes.
            if (depth >= MaxDepth)
                return value;
            Array array = value as Array;
            if (array != null)
            {
                Type elementType = type.GetElementType();
                Array copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), elementType, map, depth + 1), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && type.IsGenericType)
            {
                Type elementType = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CloneValue(item, elementType, map, depth + 1));
                return copy;
            }
            Type runtimeType = value.GetType();
            object instance;
            try
            {
                instance = Activator.CreateInstance(runtimeType, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(runtimeType);
            }
            CopyFields(value, instance, runtimeType, typeof(object), map, depth + 1);
            Events.UnityEventBase unityEvent = instance as Events.UnityEventBase;
            if (unityEvent != null)
                unityEvent.CopyCalls((Events.UnityEventBase)value, map);
            return instance;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsPointer)
                return false;
            // Jagged arrays and lists of lists pass this check, so this stub copies them, while
            // Unity's serializer does not serialize nested arrays or lists.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            // Any struct counts as serializable here, while Unity skips a user-defined struct that
            // lacks the Serializable attribute.
            if (type.IsValueType)
                return true;
            return type.IsSerializable && !type.IsAbstract && !(type.Namespace ?? "").StartsWith("System");
        }
    }
}
