/*
 * Loads files from URLs one request at a time and caches the results by name. There are separate
 * caches for text, JSON, binary and textures. LoadResources only queues items. Each Update starts
 * the next queued item, polls the running WWW request and decodes the finished result by type.
 * Encrypted items are decrypted first. The item then goes into its cache, and ItemLoadComplete
 * fires. AllLoadComplete fires when the queue runs empty. The Get methods read from the caches and
 * can evict the entry they return. LoadConfigs builds encrypted JSON requests under
 * StreamingAssets.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Resource manager singleton, load and cache resources
/// </summary>
public class ResourceManagerSingleton : QuabeRex.Singleton<ResourceManagerSingleton>
{
    #region delegates
    public delegate void OnItemLoadComplete(ResourceItem item);
    public delegate void OnAllLoadComplete();
    #endregion

    #region events
    public event OnItemLoadComplete ItemLoadComplete;
    public event OnAllLoadComplete AllLoadComplete;
    #endregion

    /// <summary>
    /// With a value of 1, only one WWW request runs at a time. FillLoadingItems also refills only
    /// when nothing is loading.
    /// </summary>
    private const int MAX_CONNECTIONS = 1;
    /// <summary>
    /// Key passed to MTXXTea for every item flagged isEncrypted.
    /// </summary>
    private const string ENCRYPT_KEY = "ENCRYPT_KEY_PLACEHOLDER";

    #region fields
    private string _streamingAssetsURL;

    /// <summary>
    /// Each cache is keyed by ResourceItem.name. IsResourceLoaded chooses the cache by
    /// ResourceType.
    /// </summary>
    private Dictionary<string, string> _texts = new Dictionary<string, string>();
    private Dictionary<string, MTJSONObject> _jsons = new Dictionary<string, MTJSONObject>();
    private Dictionary<string, byte[]> _bins = new Dictionary<string, byte[]>();

    private Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
    private Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Items waiting to start, processed in the order they were queued.
    /// </summary>
    private List<ResourceItem> _waitingItems = new List<ResourceItem>();
    /// <summary>
    /// _loadingItems and _loaders are parallel lists: entry i of one belongs with entry i of the
    /// other. They are always added to and removed from together.
    /// </summary>
    private List<ResourceItem> _loadingItems = new List<ResourceItem>(MAX_CONNECTIONS);
    private List<WWW> _loaders = new List<WWW>(MAX_CONNECTIONS);
    #endregion

    #region properties
    public string streamingAssetsURL
    {
        get { return _streamingAssetsURL; }
    }
    #endregion

    #region MonoBehaviour callbacks

    void Awake()
    {
        // The trailing slash lets LoadConfigs append a relative path directly.
        _streamingAssetsURL = Application.streamingAssetsPath + "/";
    }

    void Update()
    {
        // Queued items start here. Anything passed to LoadResources begins on the next Update, not
        // at once.
        FillLoadingItems();

        if (_loadingItems.Count > 0)
        {
            for (int i = 0; i < _loadingItems.Count; ++i)
            {
                WWW loader = _loaders[i];
                if (loader.isDone)
                {
                    ResourceItem item = _loadingItems[i];
                    // A failed request caches nothing. The item is still removed and
                    // ItemLoadComplete still fires, so listeners should check IsResourceLoaded.
                    if (string.IsNullOrEmpty(loader.error))
                    {
                        switch (item.type)
                        {
                            case ResourceType.Text:
                                // load text
                                string txt = null;
                                if (item.isEncrypted)
                                {
                                    // Encrypted text is decrypted from the raw bytes. Plain text
                                    // uses WWW's own text decoding.
                                    txt = MTXxtea.MTXXTea.DecryptToString(loader.bytes, ENCRYPT_KEY);
                                }
                                else
                                {
                                    txt = loader.text;
                                }
                                // Dictionary.Add throws if the name is already cached. To reload
                                // the same name, first evict it with the matching Get call and
                                // remove set to true.
                                _texts.Add(item.name, txt);
                                break;

                            case ResourceType.Json:
                                MTJSONObject jsonObj = null;
                                if (item.isEncrypted)
                                {
                                    // The decrypted string is parsed the same way as plain JSON.
                                    jsonObj = MTJSON.Deserialize(MTXxtea.MTXXTea.DecryptToString(loader.bytes, ENCRYPT_KEY), true);
                                }
                                else
                                {
                                    jsonObj = MTJSON.Deserialize(loader.text, true);
                                }
                                _jsons.Add(item.name, jsonObj);
                                break;

                            case ResourceType.Bin:
                                byte[] bin = null;
                                if (item.isEncrypted)
                                {
                                    bin = MTXxtea.MTXXTea.Decrypt(loader.bytes, ENCRYPT_KEY);
                                }
                                else
                                {
                                    bin = loader.bytes;
                                }
                                _bins.Add(item.name, bin);
                                break;

                            case ResourceType.Texture:
                                // Textures are taken from WWW directly. isEncrypted is ignored for
                                // them.
                                _textures.Add(item.name, loader.texture);
                                break;
                            // Prefab and any other type load nothing here. The item is only
                            // removed and reported.
                            default:
                                break;
                        }
                    }

                    // Removing at the same index keeps the parallel lists aligned. Stepping i back
                    // stops the next entry from being skipped.
                    _loadingItems.RemoveAt(i);
                    _loaders.RemoveAt(i);
                    --i;

                    // The event fires after removal, so a handler sees the item as no longer
                    // loading.
                    if (ItemLoadComplete != null)
                    {
                        ItemLoadComplete(item);
                    }
                }
            }


            if (_loadingItems.Count < 1)
            {                
                if (_waitingItems.Count > 0)
                {
                    // Starts the next queued item in the same frame, without waiting a frame.
                    FillLoadingItems();
                }
                else
                {
                    if (_loadingItems.Count == 0)
                    {
                        // This runs only in the frame in which the last request finished with
                        // nothing queued. Later frames skip the block because the loading list is
                        // empty, so it fires once per batch.
                        if (AllLoadComplete != null)
                        {
                            AllLoadComplete();
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region private methods
    void FillLoadingItems()
    {
        if(_loadingItems.Count < 1)
        {
            if (_waitingItems.Count > 0)
            {
                //fill loading items
                for (int i = Mathf.Min(MAX_CONNECTIONS - _loadingItems.Count, _waitingItems.Count); i > 0; --i)
                {
                    ResourceItem item = _waitingItems[0];

                    _loadingItems.Add(item);
                    _loaders.Add(new WWW(item.url));

                    _waitingItems.RemoveAt(0);
                }
            }
        }        
    }
    #endregion

    #region public methods
    /// <summary>
    /// Items are only queued, with no check for duplicate names. A second item with a name that is
    /// still cached throws when it completes.
    /// </summary>
    public void LoadResources(params ResourceItem[] resources)
    {        
        for (int i = 0; i < resources.Length; ++i)
        {
            _waitingItems.Add(resources[i]);
        }        
    }

    public bool IsResourceLoaded(string name, ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Text:
                return _texts.ContainsKey(name);

            case ResourceType.Json:
                return _jsons.ContainsKey(name);

            case ResourceType.Bin:
                return _bins.ContainsKey(name);

            case ResourceType.Texture:
                return _textures.ContainsKey(name);

            case ResourceType.Prefab:
                return _prefabs.ContainsKey(name);
                
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns null when the name is not cached. With remove set, the entry is evicted, so the next
    /// call returns null.
    /// </summary>
    public string GetText(string name, bool remove = false)
    {
        string txt = null;
        if(IsResourceLoaded(name, ResourceType.Text))
        {
            txt = _texts[name];

            //remove from cache
            if(remove) _texts.Remove(name);
        }

        return txt;
    }

    public MTJSONObject GetJson(string name, bool remove = false)
    {
        MTJSONObject json = null;
        if (IsResourceLoaded(name, ResourceType.Json))
        {
            json = _jsons[name];

            //remove from cache
            if (remove)
            {
                _jsons.Remove(name);
            }
        }

        return json;
    }

    public byte[] GetBytes(string name, bool remove = false)
    {
        byte[] bin = null;
        if (IsResourceLoaded(name, ResourceType.Bin))
        {
            bin = _bins[name];

            //remove from cache
            if (remove) _bins.Remove(name);
        }

        return bin;
    }

    public Texture2D GetTexture(string name, bool remove = false)
    {
        Texture2D tex = null;
        if (IsResourceLoaded(name, ResourceType.Texture))
        {
            tex = _textures[name];

            //remove from cache
            if (remove) _textures.Remove(name);
        }

        return tex;
    }

    public GameObject GetPrefab(string name, bool remove = false)
    {
        GameObject prefab = null;
        if (IsResourceLoaded(name, ResourceType.Prefab))
        {
            prefab = _prefabs[name];

            //remove from cache
            if (remove) _prefabs.Remove(name);
        }

        return prefab;
    }

    /// <summary>
    /// Load Configs
    /// </summary>
    /// <param name="names">Config names</param>
    public void LoadConfigs(params string[] names)
    {
        // For example, with groupID 2 and name "level", the URL becomes the StreamingAssets path
        // plus "config2/level.conf". With groupID 0 or less, the folder is just "config".
        string dir = "config";
        if(QuabeRex.Singleton<GameConfig>.Instance.groupID > 0)
        {
            dir += QuabeRex.Singleton<GameConfig>.Instance.groupID;
        }

        for (int i = 0; i < names.Length; ++i)
        {
            string name = names[i];
            string url = _streamingAssetsURL + dir + "/" + name + ".conf";
            // Configs are always requested as encrypted JSON and cached under their bare name.
            LoadResources(new ResourceItem(name, ResourceType.Json, url, true));
        }
    }

    /// <summary>
    /// Check whether a config is loaded
    /// </summary>
    /// <param name="name">config name</param>
    /// <returns>true if it's loaded</returns>
    public bool IsConfigLoaded(string name)
    {
        return IsResourceLoaded(name, ResourceType.Json);
    }

    /// <summary>
    /// Unlike GetJson, remove defaults to true here. A second GetConfig for the same name returns
    /// null unless the config is loaded again.
    /// </summary>
    public MTJSONObject GetConfig(string name, bool remove = true)
    {
        return GetJson(name, remove);
    }
    #endregion
}
