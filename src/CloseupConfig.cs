/*
 * Loads closeup entries from the "Closeup" game config into a singleton that is created lazily and
 * keyed by entry id. Init gives each entry two object/animation pairs: index 0 comes from
 * "obj"/"anim" and index 1 from "obj2"/"anim2". It also stores the entry's "next" value in nextId.
 * Init must run before GetItem returns anything; ids that are not loaded give null.
 */
using UnityEngine;

using QuabeRex.Utils;
using System.Collections.Generic;

public class CloseupItem
{
    public string id;
    /// <summary>
    /// Parallel with anim: objectId[i] goes with anim[i]. Init adds exactly two of each.
    /// </summary>
    public List<string> objectId = new List<string>();
    public List<string> anim = new List<string>();
    public string objectIdListener;
    public string animListener;

    public string nextId;

    public CloseupItem(string id_)
    {
        id = id_;
    }

    public override string ToString()
    {
        // Reads both pairs, so it relies on the two entries that Init adds.
        return string.Format("[CloseupItem] ToString id = {0}, objectId = {1}, anim = {2}, objectId = {3}, anim = {4}, nextId = {5}",
            id, objectId[0], anim[0], objectId[1], anim[1], nextId);
    }
}

public class CloseupConfig
{
    private static CloseupConfig _instance;
    private CloseupConfig()
    {
    }
    public static CloseupConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CloseupConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, CloseupItem> _items = new Dictionary<string, CloseupItem>();

    /// <summary>
    /// Returns null rather than throwing for unknown keys.
    /// </summary>
    public CloseupItem GetItem(string key)
    {
        if (_items.ContainsKey(key))
        {
            return _items[key];
        }
        return null;
    }

    public void Init()
    {
        _items.Clear();

        string config = "Closeup";
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(config, true).dict;
        if (dict != null)
        {
            // A count other than one is only logged. The first root entry the enumerator yields is
            // used.
            if (dict.Count != 1)
            {
                MTDebug.LogError(
                    "[CloseupConfig] Init Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator rootConEnumerator = dict.GetEnumerator();
            rootConEnumerator.MoveNext();
            Dictionary<string, MTJSONObject> subDict = rootConEnumerator.Current.Value.dict;
            if (subDict.Count > 0)
            {
                rootConEnumerator = subDict.GetEnumerator();
                while (rootConEnumerator.MoveNext())
                {
                    string id = rootConEnumerator.Current.Key;
                    MTJSONObject jsonObj = rootConEnumerator.Current.Value;
                    
                    CloseupItem item = new CloseupItem(id);
                    // The order of these Add calls sets the indexes: obj/anim become index 0, and
                    // obj2/anim2 below become index 1.
                    item.objectId.Add(jsonObj.GetString("obj"));
                    item.anim.Add(jsonObj.GetString("anim"));
                    item.nextId = jsonObj.GetString("next");

                    item.objectId.Add(jsonObj.GetString("obj2"));
                    item.anim.Add(jsonObj.GetString("anim2"));
                    
                    // Dictionary.Add throws on a repeated id, so this relies on _items being
                    // empty, which the Clear at the top of Init provides.
                    _items.Add(id, item);
                }
            }
            else
            {
                MTDebug.LogError(
                    "[CloseupConfig] Init Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[CloseupConfig] Init Config is null");
        }
    }

    public void DebugInfo()
    {
        Dictionary<string, CloseupItem>.Enumerator typeEnumerator = _items.GetEnumerator();
        while (typeEnumerator.MoveNext())
        {
        }
    }
}
