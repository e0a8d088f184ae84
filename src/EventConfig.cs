/*
 * Defines two config records, EventConfigItem and TaskItem, and an EventConfig singleton that
 * loads events from the "EventConfig" game config. Each event has an id and a list of condition
 * task ids read from its "conditions" array. GetAllEventsMayTriggerdBy returns every loaded event
 * whose conditions include a given task, which is how a finished task maps to candidate events.
 * TaskItem is only declared and formatted here.
 */
using System;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;

[Serializable]
public class EventConfigItem
{
    public string id;
    public List<string> conditions = new List<string>();

    public EventConfigItem(string id_)
    {
        id = id_;
    }
}

[Serializable]
public class TaskItem
{
    public string id;
    public int starCost;
    public string icon;
    public int buildTime;
    public bool buildFree;
    public string sBuildCutsceneId;
    public string eBuildCutsceneId;
    public List<string> activeTaskArr = new List<string>();
    public string buildIcon;
    public string areaId;
    public string[] localMailWhenFinish;

    public string groupHead = string.Empty;
    public int groupIndex = -1;

    public TaskItem(string id_)
    {
        id = id_;
    }

    public override string ToString()
    {
        string ret = string.Format("[TaskItem] ToString id = {0}, starCost = {1}, icon = {2}, buildTime = {3}, groupHead = {4}, " +
            "groupIndex = {5}, sBuildCutsceneId = {6}, eBuildCutsceneId = {7}",
            id, this.starCost, this.icon, buildTime, groupHead, groupIndex, sBuildCutsceneId, eBuildCutsceneId);
        // Appends each activeTaskArr entry as its own indexed field after the fixed fields.
        for (int i = 0; i < activeTaskArr.Count; i++)
        {
            ret += string.Format(", activeTaskArr[{0}] = {1}", i, activeTaskArr[i]);
        }
        return ret;
    }
}

public class EventConfig
{
    private static EventConfig _instance;
    private EventConfig()
    {
    }
    public static EventConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventConfig();
            }
            return _instance;
        }
    }

    private List<EventConfigItem> _items = new List<EventConfigItem>();

    /// <summary>
    /// Does a linear scan with List.FindAll and returns a new list in config order. The list is
    /// empty when no event lists the task.
    /// </summary>
    public List<EventConfigItem> GetAllEventsMayTriggerdBy(string task)
    {
        return _items.FindAll(item => {
            return item.conditions.Contains(task);
        });
    }

    public void Init()
    {
        // Clears first so that repeated Init calls do not duplicate events.
        _items.Clear();

        string config = "EventConfig";
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(config, true).dict;
        // The children of the first root entry are the events, keyed by id.
        Dictionary<string, MTJSONObject>.Enumerator rootConEnumerator = dict.GetEnumerator();
        rootConEnumerator.MoveNext();
        Dictionary<string, MTJSONObject> subDict = rootConEnumerator.Current.Value.dict;
        rootConEnumerator = subDict.GetEnumerator();
        while (rootConEnumerator.MoveNext())
        {
            string id = rootConEnumerator.Current.Key;
            MTJSONObject jsonObj = rootConEnumerator.Current.Value;
            
            EventConfigItem item = new EventConfigItem(id);
            // Conditions are kept in array order.
            for (int i = 0; i < jsonObj["conditions"].count; ++i)
            {
                item.conditions.Add(jsonObj["conditions"].Get(i).s);
            }

            _items.Add(item);
        }
    }
}
