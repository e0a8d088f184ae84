// Part of the Unity engine stand-in: finds a script's message methods (Awake, Start, Update, ...) by name and calls them, logging what they throw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ScriptMessages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // How many script calls (messages, coroutine steps, event listeners) are running now: what they do is the game's, not the scene file's.
        internal static int Running;

        // Builds a scene's or prefab's content: what it wires is the file's, even when a running script's load asks for it.
        internal static void BuildFile(Action build)
        {
            int running = Running;
            Running = 0;
            try
            {
                build();
            }
            finally
            {
                Running = running;
            }
        }

        internal static MethodInfo Find(Type type, string name, int argCount = 0)
        {
            MethodInfo found;
            if (_methods.TryGetValue((type, name, argCount), out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Declared))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name == name && !method.IsGenericMethodDefinition && (count == argCount || count == 0)
                        && (found == null || count == argCount))
                        found = method;
                }
            }
            _methods[(type, name, argCount)] = found;
            return found;
        }

        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            return method == null ? null : Call(target, method, args);
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] actual = parameters.Length == 0 ? null : new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                actual[i] = args != null && i < args.Length && (args[i] == null || type.IsInstanceOfType(args[i]))
                    ? args[i]
                    : (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            Running++;
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, actual, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
            finally
            {
                Running--;
            }
        }
    }
}
