using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Keeps ready-made inactive instances of prefabs. Each config names a prefab, the place it
    /// serves (map, level, or Global for both), its group and how many instances to keep. The
    /// place follows GameManager's scene type; when it changes, DynamicConfigPool decides each
    /// config's countReal for the new place and the pools are filled or emptied to match. Get
    /// hands out a pooled instance, Release takes instances back while their pool has room and
    /// destroys the rest. The first manager is kept across scenes; later ones remove themselves.
    /// </summary>
    public class GameObjectPoolManager : MonoBehaviour
    {
        [Serializable]
        public class PoolObjConfig
        {
            public string path;
            public PoolObjectResource resource;
            public PoolPlace place = PoolPlace.Global;
            public PoolGroup group = PoolGroup.Default;
            public int countConfig;
            public int countReal;
        }

        public static GameObjectPoolManager instance;

        public PoolObjConfig[] configs = new PoolObjConfig[0];

        protected PoolPlace _curPlace = PoolPlace.None;

        private readonly Dictionary<string, Stack<PooledObj>> _pools = new Dictionary<string, Stack<PooledObj>>();
        private readonly Dictionary<string, PoolObjConfig> _configsByPath = new Dictionary<string, PoolObjConfig>();
        private GameManager _gameManager;

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            if (_gameManager == null)
            {
                _gameManager = FindObjectOfType<GameManager>();
            }
            PoolPlace place = _gameManager == null ? PoolPlace.None : PlaceOfScene(_gameManager.CurrSceneType);
            if (place != _curPlace)
            {
                ChangePlace(place);
            }
        }

        private static PoolPlace PlaceOfScene(SceneType sceneType)
        {
            switch (sceneType)
            {
                case SceneType.MapScene:
                    return PoolPlace.Map;
                case SceneType.LevelScene:
                    return PoolPlace.Level;
                default:
                    return PoolPlace.None;
            }
        }

        private void ChangePlace(PoolPlace place)
        {
            _curPlace = place;
            _configsByPath.Clear();
            foreach (PoolObjConfig config in configs)
            {
                config.countReal = 0;
                if ((config.place & place) != 0)
                {
                    _configsByPath[config.path] = config;
                }
            }
            DynamicConfigPool();
            foreach (KeyValuePair<string, Stack<PooledObj>> pair in _pools)
            {
                PoolObjConfig config;
                int keep = _configsByPath.TryGetValue(pair.Key, out config) ? config.countReal : 0;
                while (pair.Value.Count > keep)
                {
                    PooledObj obj = pair.Value.Pop();
                    if (obj != null)
                    {
                        Destroy(obj.gameObject);
                    }
                }
            }
            foreach (PoolObjConfig config in _configsByPath.Values)
            {
                Fill(config);
            }
        }

        /// <summary>
        /// Sets countReal of the current place's configs: Global configs keep their configured
        /// count and the others start at 0, for subclasses to enable what the place needs.
        /// </summary>
        protected virtual void DynamicConfigPool()
        {
            foreach (PoolObjConfig config in _configsByPath.Values)
            {
                config.countReal = config.place == PoolPlace.Global ? config.countConfig : 0;
            }
        }

        protected PoolObjConfig[] GetConfig(PoolPlace place)
        {
            return Array.FindAll(configs, delegate(PoolObjConfig config) { return config.place == place; });
        }

        /// <summary>
        /// The current place's configs by group, with an entry (maybe empty) for every group.
        /// </summary>
        protected Dictionary<PoolGroup, LinkedList<PoolObjConfig>> GroupedPool()
        {
            Dictionary<PoolGroup, LinkedList<PoolObjConfig>> grouped = new Dictionary<PoolGroup, LinkedList<PoolObjConfig>>();
            foreach (PoolGroup group in Enum.GetValues(typeof(PoolGroup)))
            {
                grouped[group] = new LinkedList<PoolObjConfig>();
            }
            foreach (PoolObjConfig config in _configsByPath.Values)
            {
                grouped[config.group].AddLast(config);
            }
            return grouped;
        }

        private void Fill(PoolObjConfig config)
        {
            Stack<PooledObj> pool = GetPool(config.path);
            if (pool.Count >= config.countReal)
            {
                return;
            }
            GameObject prefab = config.resource == PoolObjectResource.AssetsBundle
                ? Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(config.path, null)
                : Resources.Load<GameObject>(config.path);
            if (prefab == null)
            {
                MTDebug.LogError("GameObjectPoolManager: no prefab at " + config.path);
                return;
            }
            while (pool.Count < config.countReal)
            {
                GameObject go = Instantiate(prefab);
                PooledObj obj = go.AddComponent<PooledObj>();
                obj.path = config.path;
                Store(obj, pool);
            }
        }

        private Stack<PooledObj> GetPool(string path)
        {
            Stack<PooledObj> pool;
            if (!_pools.TryGetValue(path, out pool))
            {
                pool = new Stack<PooledObj>();
                _pools.Add(path, pool);
            }
            return pool;
        }

        private void Store(PooledObj obj, Stack<PooledObj> pool)
        {
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(transform, false);
            pool.Push(obj);
        }

        /// <summary>
        /// An active instance taken out of the pool for path, or null when the pool is empty.
        /// </summary>
        public PooledObj Get(string path)
        {
            Stack<PooledObj> pool;
            if (path == null || !_pools.TryGetValue(path, out pool))
            {
                return null;
            }
            while (pool.Count > 0)
            {
                PooledObj obj = pool.Pop();
                if (obj != null)
                {
                    obj.transform.SetParent(null, false);
                    obj.gameObject.SetActive(true);
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes obj back after delay seconds if it belongs to a pool with room, otherwise
        /// destroys it. With checkChildInPool, pooled objects under obj are taken back first so
        /// they survive obj's destruction.
        /// </summary>
        public void Release(GameObject obj, float delay, bool checkChildInPool)
        {
            if (obj == null)
            {
                return;
            }
            if (delay > 0f)
            {
                StartCoroutine(ReleaseLater(obj, delay, checkChildInPool));
                return;
            }
            PooledObj pooled = obj.GetComponent<PooledObj>();
            if (checkChildInPool)
            {
                PooledObj[] children = obj.GetComponentsInChildren<PooledObj>(true);
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i] != pooled)
                    {
                        Release(children[i].gameObject, 0f, false);
                    }
                }
            }
            PoolObjConfig config;
            if (pooled != null && _configsByPath.TryGetValue(pooled.path, out config))
            {
                Stack<PooledObj> pool = GetPool(pooled.path);
                if (pool.Count < config.countReal)
                {
                    Store(pooled, pool);
                    return;
                }
            }
            Destroy(obj);
        }

        private IEnumerator ReleaseLater(GameObject obj, float delay, bool checkChildInPool)
        {
            yield return new WaitForSeconds(delay);
            Release(obj, 0f, checkChildInPool);
        }
    }
}
