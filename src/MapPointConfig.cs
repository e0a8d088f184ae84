/*
 * Builds map point records from the MapPointConfig game config and answers whether a point is
 * active for a user. Init clears both tables and reads each row's task lists, order, type, mutex
 * points, cutscene and action lists into a MapPointItem, then binds to the user task property.
 * ItemIsActive caches each answer per key, and a user task change empties that cache so the next
 * query asks the user model again.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using QuabeRex;

public class MapPointConfig {
    private static MapPointConfig _instance;
    private Dictionary<string, MapPointItem> _items = new Dictionary<string, MapPointItem>();
    /// <summary>
    /// Per-key cache of ItemIsActive results, valid only until the next user task change.
    /// </summary>
    private Dictionary<string, bool> _itemsIsActive = new Dictionary<string, bool>();

    private MapPointConfig() {
    }

    public static MapPointConfig Current {
        get {
            if (_instance == null) {
                _instance = new MapPointConfig();
            }
            return _instance;
        }
    }

    public MapPointItem GetItem(string key) {
        if (_items.ContainsKey(key)) {
            return _items[key];
        }
        else
        {
            // Logs and returns null for an unknown key; callers get no default item.
            MTDebug.LogError($"[MapPointConfig] GetItem not found key = {key}");

            return null;
        }
    }

    public bool ItemIsActive(string key, UserModel user) {
        // An unknown key returns false and is not cached. A known key is computed once from its
        // active and unactive task lists and then served from the cache.
        var active = false;
        if (_items.TryGetValue(key, out var item)) {
            if (!_itemsIsActive.TryGetValue(key, out active)) {
                active = user.IsActive(item.activeTasks, item.unactiveTasks);
                _itemsIsActive.Add(key, active);
            }
        }
        return active;
    }

    private void OnUserTaskChanged(object value) {
        _itemsIsActive.Clear();
    }

    public void Init() {
        _items.Clear();
        _itemsIsActive.Clear();

        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(),OnUserTaskChanged);

        var end = "MapPointConfig";
        var configs = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(end).dict;
        if (configs != null) {
            // Only logged: the first top-level object the enumerator yields is used.
            if (configs.Count != 1) {
                MTDebug.LogError("[MapPointConfig] Init Config should has only one object.");
            }

            var enumerator = configs.GetEnumerator();
            enumerator.MoveNext();
            var raw = enumerator.Current.Value.dict; //configs[configs.Keys.ElementAt(0)].dict;
            if (raw.Count > 0) {
                enumerator = raw.GetEnumerator();
                while (enumerator.MoveNext()) {
                    var key = enumerator.Current.Key;
                    var point = enumerator.Current.Value;
                    var item = new MapPointItem(key);
                    for (int i = 0; i < point["active"].count; i++) {
                        item.activeTasks.Add(point["active"].list[i].s);
                    }

                    for (int i = 0; i < point["unactive"].count; i++) {
                        item.unactiveTasks.Add(point["unactive"].list[i].s);
                    }

                    item.order = point.GetInt("order");

                    item.type = point.GetInt("type");
                    for (int i = 0; i < point["mutexPoints"].count; i++) {
                        item.mutexPoints.Add(point["mutexPoints"].list[i].s);
                    }

                    // A row without a cutscene entry gets an empty cutsceneId.
                    item.cutsceneId = point.GetString("cutscene", string.Empty);
                    for (int i = 0; i < point["sAction"].count; i++) {
                        item.sActions.Add(point["sAction"].list[i].s);
                    }

                    for (int i = 0; i < point["mActions"].count; i++) {
                        item.mActions.Add(point["mActions"].list[i].s);
                    }

                    item.mMaxCount = point.GetInt("mMaxCount");

                    // The two task lists are expected to pair up by position. A mismatch is
                    // logged, but the item is still stored.
                    if (item.activeTasks.Count != item.unactiveTasks.Count) {
                        MTDebug.LogError($"[MapPointConfig] Init item.activeTasks.Count != item.unactiveTasks.Count. item = {item.ToString()}");
                    }

                    _items.Add(key, item);
                }
            } else {
                MTDebug.LogError("[MapPointConfig] Init Config has no items.");
            }
        } else {
            MTDebug.LogError("[MapPointConfig] Init Config is null");
        }
        // From here on, every user task change clears _itemsIsActive.
        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);

    }

    public void DebugInfo() {
        var enumerator = _items.GetEnumerator();
        while (enumerator.MoveNext()) {
        }
    }
}
