// Stand-in for Unity's SceneManager: loads the scenes declared through EngineLoop.DeclareScene (Single or Additive), unloads them, lists the loaded ones, and reports loads.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class Request
        {
            internal int Index;
            internal LoadSceneMode Mode;
            internal SceneData Unload;
            internal AsyncOperation Operation;
            internal int Frame;
        }

        private static readonly List<KeyValuePair<string, Action>> _declared = new List<KeyValuePair<string, Action>>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<Request> _pending = new List<Request>();
        private static SceneData _active;
        private static SceneData _building;
        private static SceneData _dontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData TargetScene
        {
            get
            {
                if (_building != null)
                    return _building;
                if (_active == null)
                {
                    _active = new SceneData("", -1) { IsLoaded = true };
                    _loaded.Add(_active);
                }
                return _active;
            }
        }

        internal static void Declare(string name, Action build)
        {
            _declared.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene()
        {
            return new Scene(_active ?? TargetScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            SetActive(scene.Data);
            return true;
        }

        private static void SetActive(SceneData scene)
        {
            _active = scene;
        }

        public static int sceneCount
        {
            get { return _loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(_loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            string shortName = ShortName(name);
            return new Scene(_loaded.Find(s => s.Name == shortName));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Enqueue(sceneBuildIndex, LoadSceneMode.Single, null);
        }

        public static void LoadScene(string sceneName)
        {
            Enqueue(IndexOf(sceneName), LoadSceneMode.Single, null);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return Enqueue(sceneBuildIndex, mode, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return LoadSceneAsync(IndexOf(sceneName), mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Only a scene that is not loaded is refused here; Unity also refuses to unload the
            // last loaded scene, which this stub goes on to unload.
            if (!scene.isLoaded)
                return null;
            AsyncOperation operation = new AsyncOperation();
            _pending.Add(new Request { Unload = scene.Data, Operation = operation, Frame = Time.frameCount });
            return operation;
        }

        private static string ShortName(string name)
        {
            return name.Contains("/") || name.EndsWith(".unity") ? Path.GetFileNameWithoutExtension(name) : name;
        }

        private static int IndexOf(string sceneName)
        {
            string shortName = ShortName(sceneName);
            int index = _declared.FindIndex(d => d.Key == shortName);
            if (index < 0)
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return index;
        }

        private static AsyncOperation Enqueue(int index, LoadSceneMode mode, AsyncOperation operation)
        {
            if (index < 0 || index >= _declared.Count)
            {
                if (index >= 0)
                    Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            _pending.Add(new Request { Index = index, Mode = mode, Operation = operation, Frame = Time.frameCount });
            return operation;
        }

        internal static void ProcessPending(bool endOfFrame)
        {
            foreach (Request request in _pending.ToArray())
            {
                bool isAsync = request.Operation != null;
                if (isAsync && (!endOfFrame || request.Frame >= Time.frameCount))
                    continue;
                if (isAsync && !request.Operation.allowSceneActivation)
                {
                    request.Operation.progress = 0.9f;
                    continue;
                }
                _pending.Remove(request);
                if (request.Unload != null)
                    Unload(request.Unload);
                else
                    Load(request.Index, request.Mode);
                if (isAsync)
                    request.Operation.SetDone();
            }
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in _loaded.ToArray())
                    Unload(old);
            }
            SceneData scene = new SceneData(_declared[index].Key, index);
            _loaded.Add(scene);
            if (mode == LoadSceneMode.Single || _active == null)
                SetActive(scene);
            SceneData outer = _building;
            _building = scene;
            EngineLoop.BeginDefer();
            try
            {
                if (_declared[index].Value != null)
                    ScriptMessages.BuildFile(_declared[index].Value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            EngineLoop.EndDefer();
            _building = outer;
            scene.IsLoaded = true;
            if (mode == LoadSceneMode.Single)
                Time.LevelLoaded();
            if (sceneLoaded != null)
                Raise(() => sceneLoaded(new Scene(scene), mode));
            if (mode == LoadSceneMode.Single)
                EngineLoop.SendToAll("OnLevelWasLoaded", index);
        }

        private static void Unload(SceneData scene)
        {
            _loaded.Remove(scene);
            foreach (Transform root in scene.Roots.ToArray())
                EngineLoop.DestroyNow(root.gameObject);
            scene.IsLoaded = false;
            if (_active == scene)
                _active = _loaded.Count > 0 ? _loaded[0] : null;
        }

        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.Scene = scene;
            scene.Roots.Add(go.transform);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (_dontDestroy == null)
                _dontDestroy = new SceneData("DontDestroyOnLoad", -1) { IsLoaded = true };
            if (root.Scene == _dontDestroy)
                return;
            root.transform.Detach();
            _dontDestroy.Roots.Add(root.transform);
            root.transform.SetScene(_dontDestroy);
        }

        internal static List<GameObject> AllRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (SceneData scene in _loaded)
            {
                foreach (Transform root in scene.Roots)
                    roots.Add(root.gameObject);
            }
            if (_dontDestroy != null)
            {
                foreach (Transform root in _dontDestroy.Roots)
                    roots.Add(root.gameObject);
            }
            return roots;
        }

        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in AllRoots())
                AddTree(root.transform, all);
            return all;
        }

        private static void AddTree(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t.Children)
                AddTree(child, all);
        }

        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.Components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }
    }
}
