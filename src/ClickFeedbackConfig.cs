/*
 * Holds click-feedback entries loaded from the "ClickFeedbackConfig" game config, grouped by
 * target object id, and answers which entries apply to a given object, click count and user. Init
 * parses each entry, groups it under its "obj" value, and binds OnUserTaskChanged to the user-task
 * model property. GetItems filters a group by the user's task state and click count, starting from
 * a random position. Each item caches its active result, and _checkItemKeys records which groups
 * have already been evaluated. The task check therefore reruns for a group only on its first query
 * after Init or after a user task change.
 */
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClickFeedbackItem
{
    public string id;
    public string objId;

    public HashSet<string> actions = new HashSet<string>();
    public List<int> clickCounts = new List<int>();
    public List<string> activeTasks = new List<string>();
    public List<string> unactiveTasks = new List<string>();
    public List<string> cutsceneIds = new List<string>();
    public bool mutex;

    /// <summary>
    /// Cached result of the last active check. It stays false until IsActive is first called with
    /// check true.
    /// </summary>
    private bool _active;

    public ClickFeedbackItem(string id_)
    {
        id = id_;
    }

    /// <summary>
    /// 配合 checkModify，控制调用时机
    /// </summary>
    public bool IsActive(bool check, UserModel user)
    {
        // When check is false, the cached value is returned and user is not consulted. GetItems
        // passes true only the first time a group is queried after a reset.
        if (check)
        {
            _active = user.IsActive(activeTasks, unactiveTasks);
        }
        return _active;
    }

    /// <summary>
    /// Treats clickCounts as an ascending list in which a 0 marks a range. An exact match returns
    /// true. In [2, 0, 5], counts strictly between the neighbours of the 0 (3 and 4) also match. A
    /// trailing 0, as in [5, 0], matches every count above 5. Tracing [2, 0, 5] with clickCount 3:
    /// index 2 sees 3 &lt; 5, index 1 holds 0 and 2 &lt; 3, so it returns true. clickCount 6 passes
    /// every index and returns false.
    /// </summary>
    public bool IsInClickCountArr(int clickCount)
    {
        for (int i = 0; i < clickCounts.Count; i++)
        {
            if (clickCount == clickCounts[i])
            {
                return true;
            }
            else if (clickCount < clickCounts[i])
            {
                // Within the first two entries there is no room for a preceding range, so a count
                // smaller than clickCounts[0] or clickCounts[1] ends the search with no match.
                if (i < 2)
                {
                    break;
                }
                else
                {
                    if (0 == clickCounts[i - 1] && clickCounts[i - 2] < clickCount)
                    {
                        return true;
                    }
                }
            }
            else if (0 == clickCounts[i] && i == clickCounts.Count - 1)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Picks uniformly among cutsceneIds. The int overload of Random.Range excludes its upper
    /// bound, so the index stays in range. Returns an empty string when no cutscenes are
    /// configured.
    /// </summary>
    public string RandomCutsceneId()
    {
        if (cutsceneIds.Count == 0)
        {
            return string.Empty;
        }

        return cutsceneIds[UnityEngine.Random.Range(0, cutsceneIds.Count)];
    }

    public override string ToString()
    {
        // Lists are reported by their counts, not their contents.
        return string.Format("[ClickFeedbackItem] ToString id = {0}, objId = {1}, " +
                                "cutsceneId = {2}, activeTasks = {3}, unactiveTasks = {4}, " +
            "clickCounts = {5}, mutex = {6}",
            id, objId, cutsceneIds.Count, activeTasks.Count, unactiveTasks.Count, clickCounts.Count, mutex);
    }
}

public class ClickFeedbackConfig
{
    private static ClickFeedbackConfig _instance;
    private ClickFeedbackConfig()
    {
    }
    public static ClickFeedbackConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ClickFeedbackConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Entries are grouped by their objId, so the keys passed to GetItems are object ids.
    /// </summary>
    private Dictionary<string, List<ClickFeedbackItem>> _items = new Dictionary<string, List<ClickFeedbackItem>>();
    //记录是否已经检查/hasModify过
    private HashSet<string> _checkItemKeys = new HashSet<string>();

    /// <summary>
    /// Fills the caller's list, cleared first, with the matching entries of the group for key. An
    /// unknown key leaves the list empty and does not mark the key as checked. The scan starts at a
    /// random index and wraps around: with four entries and index 2, the order is 2, 3, 0, 1.
    /// Callers get a rotated order, not a shuffled one.
    /// </summary>
    public void GetItems(ref List<ClickFeedbackItem> items, string key, int clickCount, UserModel user)
    {
        items.Clear();
        if (_items.ContainsKey(key))
        {
            List<ClickFeedbackItem> fItems = _items[key];
            // Computed once before the loops, so every entry in the group re-evaluates its task
            // state on the first query and none do on later ones.
            bool checkActive = !_checkItemKeys.Contains(key);

            if (fItems.Count > 0)
            {
                // the order is random
                int index = UnityEngine.Random.Range(0, fItems.Count);
                
                for (int i = index; i < fItems.Count; ++i)
                {
                    if (fItems[i].IsActive(checkActive, user) && fItems[i].IsInClickCountArr(clickCount))
                    {
                        items.Add(fItems[i]);
                    }
                }

                for (int i = 0; i < index; ++i)
                {
                    if (fItems[i].IsActive(checkActive, user) && fItems[i].IsInClickCountArr(clickCount))
                    {
                        items.Add(fItems[i]);
                    }
                }
            }
            // The key is marked even when its group is empty. The mark lasts until
            // OnUserTaskChanged or Init clears the set.
            _checkItemKeys.Add(key);
        }
    }

    /// <summary>
    /// Bound in Init to the user-task model property; the passed value is ignored.
    /// </summary>
    private void OnUserTaskChanged(object value)
    {
        //重置--clickitem重新获取使用
        this._checkItemKeys.Clear();
    }

    public void Init()
    {
        _items.Clear();
        _checkItemKeys.Clear();

        // Paired with the BindProp call at the end of Init, around the loading step.
        QuabeRex.ModelBinder.UnbindProp(
                ModelPropKey.UserTask.ToString(),
                OnUserTaskChanged
                );

        string config = "ClickFeedbackConfig";
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(config, true).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(
                    "[ClickFeedbackConfig] Init Config should has only one object.");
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

                    ClickFeedbackItem item = new ClickFeedbackItem(id);
                    item.objId = jsonObj.GetString("obj");
                    // Any nonzero "mutex" value counts as true.
                    item.mutex = jsonObj.GetInt("mutex") != 0;
                    for (int i = 0; i < jsonObj["actions"].count; ++i)
                    {
                        item.actions.Add(jsonObj["actions"].Get(i).s);
                    }
                    for (int i = 0; i < jsonObj["clickCount"].count; ++i)
                    {
                        // Click counts are read as integers in array order. IsInClickCountArr
                        // reads them as ascending, with 0 as a range marker.
                        item.clickCounts.Add(jsonObj["clickCount"].Get(i).i);
                    }
                    for (int i = 0; i < jsonObj["active"].count; ++i)
                    {
                        item.activeTasks.Add(jsonObj["active"].Get(i).s);
                    }
                    for (int i = 0; i < jsonObj["unactive"].count; ++i)
                    {
                        item.unactiveTasks.Add(jsonObj["unactive"].Get(i).s);
                    }
                    for (int i = 0; i < jsonObj["cutscene"].count; ++i)
                    {
                        item.cutsceneIds.Add(jsonObj["cutscene"].Get(i).s);
                    }
                    
                    // Equal lengths are expected. A mismatch is only logged, and the item is still
                    // kept.
                    if (item.activeTasks.Count != item.unactiveTasks.Count)
                    {
                        MTDebug.LogError(
                            "[ClickFeedbackConfig] Init item.activeTasks.Count != item.unactiveTasks.Count. item = " +
                                item.ToString());
                    }

                    // Entries that share an obj value end up in one list, in config enumeration
                    // order.
                    if (!_items.ContainsKey(item.objId))
                    {
                        _items.Add(item.objId, new List<ClickFeedbackItem>());
                    }
                    _items[item.objId].Add(item);
                }
            }
            else
            {
                MTDebug.LogError(
                    "[ClickFeedbackConfig] Init Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[ClickFeedbackConfig] Init Config is null");
        }

        QuabeRex.ModelBinder.BindProp(
                ModelPropKey.UserTask.ToString(),
                OnUserTaskChanged
                );
    }

    public void DebugInfo()
    {
        Dictionary<string, List<ClickFeedbackItem>>.Enumerator typeEnumerator = _items.GetEnumerator();
        while (typeEnumerator.MoveNext())
        {
            foreach(ClickFeedbackItem item in typeEnumerator.Current.Value)
            {
            }
        }
    }
}
