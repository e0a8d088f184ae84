/*
 * Reads task definitions from the TaskConfig game config, skipping rows whose first active entry
 * marks them PendingEditing or Obsolete. For each kept task it stores cost, build and cutscene
 * fields, records it under each of its active entries, and registers its cutscenes with
 * CutsceneManager. Tasks linked by groupPre form chains. While reading, pre maps a task to its
 * successor and _groups keeps only tasks with no predecessor as heads; afterward each chain is
 * walked from its head to give every member its groupHead and position.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class TaskConfig {
    private static TaskConfig _instance;
    public Dictionary<string, TaskItem> items = new Dictionary<string, TaskItem>();
    /// <summary>
    /// Maps a head task id to the ordered ids of its chain, head first.
    /// </summary>
    private Dictionary<string, List<string>> _groups = new Dictionary<string, List<string>>();
    /// <summary>
    /// Keyed by a task id found in other tasks' active lists; the value lists those other tasks.
    /// </summary>
    private Dictionary<string, List<string>> _effectItems = new Dictionary<string, List<string>>();

    private TaskConfig() {
    }

    public static TaskConfig Current {
        get {
            if (_instance == null) {
                _instance = new TaskConfig();
            }
            return _instance;
        }
    }

    public TaskItem GetItem(string key) {
        if (items.ContainsKey(key)) {
            return items[key];
        }

        return null;
    }

    public List<string> GetGroups(string key) {
        if (_groups.ContainsKey(key)) {
            return _groups[key];
        }

        return null;
    }

    public bool IsInGroup(string key) {
        TaskItem item = GetItem(key);
        if (item == null) {
            return false;
        }

        // A groupIndex of -1 is treated as not grouped.
        return item.groupIndex != -1;
    }

    public bool IsGroupFirst(string key) {
        return IsInGroup(key) && GetItem(key).groupIndex == 0;
    }

    public bool IsGroupLast(string key) {
        // The last member is the one whose index equals its group's length minus one; for a chain
        // A, B, C, only C qualifies.
        return IsInGroup(key) && GetItem(key).groupIndex == Current.GetGroups(GetItem(key).groupHead).Count - 1;
    }

    public List<string> GetEffectItems(string key) {
        if (_effectItems.ContainsKey(key)) {
            return _effectItems[key];
        }

        return null;
    }

    public void Init() {
        items.Clear();
        _groups.Clear();
        _effectItems.Clear();
        var end = "TaskConfig";
        var configs = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(end).dict;
        if (configs != null) {
            if (configs.Count != 1) {
                Debug.LogError("[TaskConfig] Init TaskConfig should has only one object.");
            }

            var enumerator = configs.GetEnumerator();
            enumerator.MoveNext();
            var raw = enumerator.Current.Value.dict; //configs[configs.Keys.ElementAt(0)].dict;
            if (raw.Count > 0) {
                enumerator = raw.GetEnumerator();

                // hasPre collects tasks that have a predecessor; pre maps a predecessor to its
                // successor.
                var hasPre = new HashSet<string>();
                var pre = new Dictionary<string, string>();
                while (enumerator.MoveNext()) {
                    var key = enumerator.Current.Key;
                    var rawItem = enumerator.Current.Value;

                    // Only the first active entry marks a row as skipped, and skipped rows never
                    // enter items or any group.
                    if (rawItem["active"].count > 0) {
                        var active = rawItem["active"].list[0].s;
                        if (active == "PendingEditing") {
                            continue;
                        }

                        if (active == "Obsolete") {
                            continue;
                        }
                    }

                    var item = new TaskItem(key);
                    var pree = rawItem.GetString("groupPre");
                    if (pree.Length > 0) {
                        // A second task with the same groupPre is logged here, and then replaces
                        // the earlier task as the successor.
                        if (pre.ContainsKey(pree)) {
                            Debug.LogError("[TaskConfig] Init TaskConfig more than one groupPre = " + pree);
                        }
                        pre[pree] = key;
                        hasPre.Add(key);
                        // This task has a predecessor, so it cannot remain a head.
                        if (_groups.ContainsKey(key)) {
                            _groups.Remove(key);
                        }
                        // The predecessor becomes a head only if it has not already been read with
                        // a groupPre of its own; if it is read later, the removal above drops it
                        // again. Example: reading C (pre B), B (pre A), A makes B a head first,
                        // then B is removed, leaving only A.
                        if (!hasPre.Contains(pree)) {
                            _groups[pree] = new List<string>();
                        }
                    }

                    // The icon path is the area id and icon name joined by a slash.
                    item.icon = rawItem.GetString("areaId") + "/" + rawItem.GetString("icon");
                    item.starCost = rawItem.GetInt("star");
                    item.buildTime = rawItem.GetInt("buildTime");
                    item.buildFree = rawItem.GetBool("buildFree");
                    item.sBuildCutsceneId = rawItem.GetString("sBuildCSID");
                    item.eBuildCutsceneId = rawItem.GetString("eBuildCSID");

                    for (int i = 0; i < rawItem["active"].count; i++) {
                        var t = rawItem["active"].list[i].s;
                        if (_effectItems.ContainsKey(t)) {
                            List<string> list = _effectItems[t];

                            list.Add(key);
                        } else {
                            List<string> list = new List<string>();

                            list.Add(key);
                            _effectItems.Add(t, list);
                        }

                        item.activeTaskArr.Add(t);
                    }

                    item.buildIcon = rawItem.GetString("buildIcon");
                    item.areaId = rawItem.GetString("areaId");
                    // The localMailWhenFinish entries are copied into a fixed array of their
                    // strings.
                    var localMailWhenFinish = rawItem.Get("localMailWhenFinish").list;
                    item.localMailWhenFinish = new string[localMailWhenFinish.Count];
                    for (var i = 0; i < localMailWhenFinish.Count; i++) {
                        item.localMailWhenFinish[i] = localMailWhenFinish[i].s;
                    }

                    if (!string.IsNullOrEmpty(item.sBuildCutsceneId)) {
                        CutsceneManager.AddTaskCutsceneNamePathMap(item.sBuildCutsceneId, item.areaId);
                    }

                    if (!string.IsNullOrEmpty(item.eBuildCutsceneId)) {
                        CutsceneManager.AddTaskCutsceneNamePathMap(item.eBuildCutsceneId, item.areaId);
                    }

                    items.Add(key, item);
                }

                // Example: for head A with pre A→B and B→C, the loop sets A at 0 and B at 1, then
                // the final call sets C at 2, giving _groups[A] = A, B, C.
                var groupsEnumerator = _groups.GetEnumerator();
                while (groupsEnumerator.MoveNext()) {
                    var preKey = groupsEnumerator.Current.Key;
                    var startKey = preKey;
                    var index = 0;
                    while (pre.ContainsKey(startKey)) {
                        SetGroup(preKey, startKey, index);
                        startKey = pre[startKey];
                        index++;
                    }

                    // 设置最后一个元素。
                    SetGroup(preKey, startKey, index);
                }
            } else {
                Debug.LogError("[TaskConfig] Init TaskConfig has no items.");
            }
        } else {
            Debug.LogError("[TaskConfig] Init TaskConfig is null");
        }
    }

    public void DebugInfo() {
        var enumerator = items.GetEnumerator();
        while (enumerator.MoveNext()) {
        }
    }

    private bool SetGroup(string head, string currId, int currIndex) {
        if (items.TryGetValue(currId, out var item)) {
            // A task that already has a head belongs to another chain, so it is logged and left
            // unchanged. Init ignores the return value, so the walk still goes on to later
            // members.
            if (item.groupHead.Length > 0) {
                Debug.LogError($"[TaskConfig] SetItemGroupIndex no group currId = {currId}, head = {head}, currIndex = {currIndex}, item.groupIndex = {item.groupIndex}, item.groupHead = {item.groupHead}");
                return false;
            }

            _groups[head].Add(item.id);
            item.groupHead = head;
            item.groupIndex = currIndex;
            return true;
        } else {
            // A chain member missing from items, such as a head whose own row was skipped, is
            // logged here.
            Debug.LogError($"[TaskConfig] SetItemGroupIndex no group currId = {currId}, head = {head}, currIndex = {currIndex}");
        }

        return false;
    }
}
