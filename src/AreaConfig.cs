/*
 * Loads area entries from the "AreaConfig" game config into a singleton that is created lazily.
 * The entries are kept both in an id-keyed dictionary for GetItem and in a list sorted by
 * ascending order. Init must run before GetItem or items return anything. The JSON holds a root
 * object whose children are the areas, and each area has a "finish" task array, an "active" task
 * and an "order" number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class AreaConfig 
{
    private static AreaConfig _instance;
    private AreaConfig()
    {
    }
    public static AreaConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AreaConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, AreaItem> itemDic = new Dictionary<string, AreaItem>();
    public List<AreaItem> items = new List<AreaItem>();

    /// <summary>
    /// Returns null when the id is not loaded, rather than throwing.
    /// </summary>
    public AreaItem GetItem(string id)
    {
        AreaItem item = null;
        itemDic.TryGetValue(id, out item);
        return item;
    }

    public void Init()
    {
        items.Clear();

        string config = "AreaConfig";
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(config, true).dict;
        if (dict != null)
        {
            // A count other than one is only logged. Loading continues with whichever root entry
            // the enumerator yields first.
            if (dict.Count != 1)
            {
                MTDebug.LogError(
                    "[AreaConfig] Init ObjectConfig should has only one object.");
            }
            
            Dictionary<string, MTJSONObject>.Enumerator rootConEnumerator = dict.GetEnumerator();
            // Takes the first root value; its children are the area entries, keyed by id.
            rootConEnumerator.MoveNext();
            Dictionary<string, MTJSONObject> subDict = rootConEnumerator.Current.Value.dict;
            if (subDict.Count > 0)
            {
                rootConEnumerator = subDict.GetEnumerator();
                while (rootConEnumerator.MoveNext())
                {
                    string id = rootConEnumerator.Current.Key;
                    MTJSONObject jsonObj = rootConEnumerator.Current.Value;

                    AreaItem item = new AreaItem(id);
                    // Each string in the "finish" array is added to finishTasks in array order.
                    for (int i = 0; i < jsonObj["finish"].count; ++i)
                    {
                        item.finishTasks.Add(jsonObj["finish"].Get(i).s);
                    }
                    item.activeTask = jsonObj.GetString("active");
                    item.order = jsonObj.GetInt("order");
                    
                    this.items.Add(item);
                    this.itemDic.Add(item.id, item);
                }

                // Sorts by ascending order, so items lists areas from lowest to highest order
                // value. For example, orders 3, 1, 2 end up as 1, 2, 3.
                this.items.Sort(delegate(AreaItem x, AreaItem y)
                {
                    if (x.order < y.order)
                    {
                        return -1;
                    }
                    return 1;
                });
            }
            else
            {
                MTDebug.LogError(
                    "[AreaConfig] Init ObjectConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[AreaConfig] Init ObjectConfig is null");
        }
    }

    public void DebugInfo()
    {
        foreach (AreaItem item in this.items)
        {
        }
    }
}
