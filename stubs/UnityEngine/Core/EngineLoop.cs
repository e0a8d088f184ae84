// Stand-in for the Unity player loop: the host API that declares scenes and runs frames (Start, Update, Invoke, coroutines, LateUpdate, scene loads, Destroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private sealed class Invocation
        {
            internal MonoBehaviour Target;
            internal string Method;
            internal double Due;
        }

        private sealed class PendingDestroy
        {
            internal Object Target;
            internal double Due;
        }

        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Behaviour> _engineComponents = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static readonly Stack<List<MonoBehaviour>> _deferred = new Stack<List<MonoBehaviour>>();

        public static bool QuitRequested { get; internal set; }

        public static void DeclareScene(string name, Action build)
        {
            SceneManager.Declare(name, build);
        }

        public static void DeclarePrefab(string path, Action<GameObject> build)
        {
            Resources.DeclarePrefab(path, build);
        }

        // The host's side: the app goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        public static void Post(Action action)
        {
            _posted.Enqueue(action);
        }

        public static void RunFrame()
        {
            Action action;
            while (_posted.TryDequeue(out action))
                Guard(action);
            // What the host's input destroyed between frames is gone before the next frame, as at the end of the frame it came in.
            RunDestroys();
            Time.Advance();
            SceneManager.ProcessPending(false);
            MonoBehaviour[] scripts = _behaviours.ToArray();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.Started && script.Awoken && !script.IsDestroyed && script.isActiveAndEnabled)
                {
                    script.Started = true;
                    IEnumerator routine = ScriptMessages.Send(script, "Start") as IEnumerator;
                    if (routine != null && !script.IsDestroyed)
                        script.StartCoroutine(routine);
                }
            }
            // FixedUpdate runs exactly once a frame, before Update; Unity runs it zero or more
            // times a frame to keep a fixed timestep.
            SendToStarted(scripts, "FixedUpdate");
            SendToStarted(scripts, "Update");
            foreach (Behaviour component in _engineComponents.ToArray())
            {
                if (!component.IsDestroyed && component.isActiveAndEnabled)
                    ((IFrameUpdate)component).FrameUpdate();
            }
            RunInvokes();
            RunCoroutines(false);
            SendToStarted(scripts, "LateUpdate");
            // Nothing is rendered here, so coroutines waiting on WaitForEndOfFrame resume right
            // after LateUpdate; Unity resumes them once the frame is rendered.
            RunCoroutines(true);
            SceneManager.ProcessPending(true);
            RunDestroys();
            Input.FrameEnded();
            _behaviours.RemoveAll(b => b.IsDestroyed);
            _engineComponents.RemoveAll(b => b.IsDestroyed);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void SendToStarted(MonoBehaviour[] scripts, string message)
        {
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.Started || script.IsDestroyed || !script.isActiveAndEnabled)
                    continue;
                MethodInfo method = ScriptMessages.Find(script.GetType(), message);
                if (method != null)
                    ScriptMessages.Call(script, method, null);
            }
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour script in _behaviours.ToArray())
            {
                if (script.Awoken && !script.IsDestroyed && script.gameObject.activeInHierarchy)
                    ScriptMessages.Send(script, message, args);
            }
        }

        internal static void SendToTree(Transform t, string message)
        {
            foreach (Component c in t.gameObject.Components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && script.Awoken && !script.IsDestroyed && script.gameObject.activeInHierarchy)
                    ScriptMessages.Send(script, message);
            }
            foreach (Transform child in t.Children.ToArray())
                SendToTree(child, message);
        }

        internal static void AddFrameUpdate(Behaviour component)
        {
            _engineComponents.Add(component);
        }

        internal static void AddBehaviour(MonoBehaviour script)
        {
            _behaviours.Add(script);
            if (script.gameObject.activeInHierarchy)
                Awaken(script);
        }

        private static void Awaken(MonoBehaviour script)
        {
            if (_deferred.Count > 0)
            {
                if (!_deferred.Peek().Contains(script))
                    _deferred.Peek().Add(script);
                return;
            }
            script.SendAwake();
            if (script.enabled && !script.IsDestroyed && script.gameObject.activeInHierarchy)
                script.SendEnable();
        }

        internal static void BeginDefer()
        {
            _deferred.Push(new List<MonoBehaviour>());
        }

        internal static void EndDefer()
        {
            foreach (MonoBehaviour script in _deferred.Pop())
            {
                if (!script.IsDestroyed && script.gameObject.activeInHierarchy)
                    Awaken(script);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.Components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script == null || script.IsDestroyed)
                    continue;
                if (active)
                {
                    if (!go.activeInHierarchy)
                        return;
                    Awaken(script);
                }
                else
                {
                    script.SendDisable();
                    StopCoroutines(script, r => true);
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    ActiveChanged(child.gameObject, active);
            }
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in _coroutines)
            {
                if (ReferenceEquals(coroutine.Owner, owner) && !coroutine.Done && match(coroutine))
                    coroutine.Stop();
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine.Done)
                    continue;
                if (coroutine.Owner.IsDestroyed || !coroutine.Owner.gameObject.activeInHierarchy)
                    coroutine.Stop();
                else if (endOfFrame ? coroutine.WaitsForEndOfFrame : coroutine.Ready)
                    coroutine.Step();
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            _invokes.Add(new Invocation { Target = target, Method = method, Due = Time.Now + time });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (Invocation invocation in _invokes.ToArray())
            {
                if (!_invokes.Contains(invocation) || Time.Now + 1e-6 < invocation.Due)
                    continue;
                _invokes.Remove(invocation);
                if (invocation.Target.IsDestroyed)
                    continue;
                MethodInfo method = ScriptMessages.Find(invocation.Target.GetType(), invocation.Method);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + invocation.Target.GetType().Name + "." + invocation.Method + " couldn't be called.");
                else
                    ScriptMessages.Call(invocation.Target, method, null);
            }
            _invokes.RemoveAll(i => i.Target.IsDestroyed);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            _destroys.Add(new PendingDestroy { Target = target, Due = Time.Now + delay });
        }

        private static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<PendingDestroy> due = _destroys.FindAll(d => d.Due <= Time.Now + 1e-6);
                if (due.Count == 0)
                    return;
                _destroys.RemoveAll(due.Contains);
                foreach (PendingDestroy d in due)
                    DestroyNow(d.Target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null)
                return;
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    ActiveChanged(go, false);
                go.transform.Detach();
                TearDown(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.RemoveComponent(component);
            }
            else
            {
                if (target is ScriptableObject)
                    ScriptMessages.Send(target, "OnDestroy");
                target.IsDestroyed = true;
            }
        }

        private static void TearDown(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
                DestroyComponent(c);
            foreach (Transform child in go.transform.Children.ToArray())
                TearDown(child.gameObject);
            go.IsDestroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null && !script.IsDestroyed)
            {
                script.SendDisable();
                StopCoroutines(script, r => true);
                CancelInvokes(script, null);
                if (script.Awoken)
                    ScriptMessages.Send(script, "OnDestroy");
            }
            component.IsDestroyed = true;
        }
    }
}
