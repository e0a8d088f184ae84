// Stand-in for Unity's AssetBundle: an existing bundle file opens, but its contents can't be read here, so art comes back as blank placeholders and anything else as null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> _loaded = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest(LoadFromFile(path));
            EngineLoop.Post(request.SetDone);
            return request;
        }

        /// <summary>
        /// Unlike Unity, the bundle's contents are never read: a concrete type with a parameterless
        /// constructor gets a new blank instance named after the asset, while prefabs, text,
        /// components and ScriptableObjects give null.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            Type type = typeof(T);
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || type.IsAbstract
                || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)
                || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            T asset = (T)Activator.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(name);
            _loaded.Add(asset);
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest(LoadAsset<T>(name));
            EngineLoop.Post(request.SetDone);
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                _loaded.ForEach(Destroy);
            _loaded.Clear();
        }
    }
}
