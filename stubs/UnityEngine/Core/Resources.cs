// Stand-in for Unity's Resources: data files under <assets>/Resources load as TextAssets, art as blank placeholders, prefabs declared by the player are built once, others are null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        private static readonly string[] AudioExtensions = { ".mp3", ".wav", ".ogg" };
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action<GameObject>> _prefabs = new Dictionary<string, Action<GameObject>>();
        private static GameObject _prefabHolder;

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (_loaded.TryGetValue(key, out asset) && asset != null)
                return asset;
            asset = Create(path, systemTypeInstance);
            if (asset != null)
                _loaded[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest(Load(path, type));
            EngineLoop.Post(request.SetDone);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            // Completes at once and drops nothing from the load cache, where Unity unloads assets
            // that are no longer referenced.
            operation.SetDone();
            return operation;
        }

        internal static void DeclarePrefab(string path, Action<GameObject> build)
        {
            _prefabs[path] = build;
        }

        // A declared prefab is built once, under an inactive holder kept across scenes, so that its
        // scripts never run; Instantiate gives live copies.
        private static GameObject BuildPrefab(string path)
        {
            Action<GameObject> build;
            if (!_prefabs.TryGetValue(path, out build))
                return null;
            if (_prefabHolder == null)
            {
                _prefabHolder = new GameObject("Prefabs");
                _prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(_prefabHolder);
            }
            // A Resources path has no extension ("Tutorials/1.Mail" is named "1.Mail"); an asset path ends in ".prefab".
            GameObject prefab = new GameObject(path.EndsWith(".prefab") ? Path.GetFileNameWithoutExtension(path) : Path.GetFileName(path));
            prefab.transform.SetParent(_prefabHolder.transform, false);
            ScriptMessages.BuildFile(() => build(prefab));
            return prefab;
        }

        private static Object Create(string path, Type type)
        {
            string file = Find(path);
            string extension = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (type == typeof(GameObject))
                return BuildPrefab(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = BuildPrefab(path);
                return prefab == null ? null : prefab.GetComponent(type);
            }
            // Any ScriptableObject type gives null here, where Unity returns the asset saved at
            // that path.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            // A TextAsset request reads whatever file matches, images and audio included, where
            // Unity gives null for an asset of another kind.
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null
                && Array.IndexOf(ImageExtensions, extension) < 0 && Array.IndexOf(AudioExtensions, extension) < 0))
            {
                if (file != null)
                    asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (type == typeof(Object))
            {
                if (file != null)
                    asset = Array.IndexOf(ImageExtensions, extension) >= 0 ? new Texture2D() : (Object)new AudioClip();
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // Gives a new blank instance even when no file matches the path, where Unity
                // returns null for a missing asset.
                asset = (Object)Activator.CreateInstance(type);
            }
            if (asset != null)
                asset.name = Path.GetFileName(path);
            return asset;
        }

        private static string Find(string path)
        {
            string full = Path.Combine(Application.AssetsPath, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
                return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
            {
                if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    && Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                    return file;
            }
            return null;
        }
    }
}
