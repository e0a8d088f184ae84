/*
 * Loads cutscene choices from several named game configs into lookup tables, and picks one at
 * random for entering the map, for level results and for the end of a cutscene. It also decides
 * whether feedback may play at all. Init must run first: it fills buildTaskLimit and the four
 * tables through the Read methods. Each Read method expects its config to hold one top-level
 * object whose entries are the keyed rows. CanPlayFeedback checks the user's tasks against
 * buildTaskLimit, and a binding on the user task property marks that answer for recomputation
 * whenever tasks change.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class FeedbackConfig
{
    private static FeedbackConfig _instance;

    /// <summary>
    /// Keyed by the map entry count. GetUlongCutsceneId falls back to key 0 when the exact count
    /// has no row.
    /// </summary>
    public Dictionary<ulong, List<string>> enterMapCutsceneIds = new Dictionary<ulong, List<string>>();
    public Dictionary<ulong, List<string>> levelWinCutsceneIds = new Dictionary<ulong, List<string>>();
    public Dictionary<ulong, List<string>> levelFailedCutsceneIds = new Dictionary<ulong, List<string>>();
    /// <summary>
    /// Keyed by the string passed to GetCutsceneFinishMapCutsceneId, with no fallback row.
    /// </summary>
    public Dictionary<string, List<string>> cutsceneFinishCutsceneIds = new Dictionary<string, List<string>>();
    /// <summary>
    /// Task ids read from the TaskBuild row of FeedbackLimit. While any of them is in Build status,
    /// IsLimit reports a limit.
    /// </summary>
    public HashSet<string> buildTaskLimit = new HashSet<string>();

    /// <summary>
    /// Starts true so the first CanPlayFeedback call computes the answer; OnUserTaskChanged sets it
    /// again.
    /// </summary>
    private bool _updatePlayFeedback = true;
    private bool _canPlayFeedback;

    public FeedbackConfig() {
    }

    public static FeedbackConfig Current {
        get {
            if (_instance == null) {
                _instance = new FeedbackConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);

        ReadLimitData();
        ReadUlongData(enterMapCutsceneIds, "EnterMapFeedbackConfig");
        ReadUlongData(levelWinCutsceneIds, "LevelWinFeedbackConfig");
        ReadUlongData(levelFailedCutsceneIds, "LevelFailedFeedbackConfig");
        ReadStringData(cutsceneFinishCutsceneIds, "CutsceneFinishFeedbackConfig");

        // From here on, any change of the user task property sets _updatePlayFeedback, so the next
        // CanPlayFeedback reads task statuses again.
        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
    }

    public bool CanPlayFeedback()
    {
        // While the flag is set, the result is taken fresh from IsLimit; otherwise the value from
        // the last computation is returned.
        if (_updatePlayFeedback)
        {
            _canPlayFeedback = !IsLimit();
        }
        return _canPlayFeedback;
    }

    private bool IsLimit()
    {
        // Returns at the first listed task found in Build status. An empty buildTaskLimit yields
        // false, so feedback is allowed.
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        foreach (string value in buildTaskLimit)
        {
            if (user.GetTaskInfo(value).Status == TaskStatus.Build)
            {
                return true;
            }
        }
        return false;
    }

    private void OnUserTaskChanged(object value)
    {
        _updatePlayFeedback = true;
    }

    public string GetEnterMapCutsceneId()
    {
        GameManager gm = QuabeRex.Singleton<GameManager>.Instance;
        // A win or fail result selects the matching result table keyed by GameResultCount. Any
        // other result uses the map-entry table keyed by intoMapCount.
        if (gm.GameResult == GameResult.Win)
        {
            return GetUlongCutsceneId(levelWinCutsceneIds, gm.GameResultCount);
        }
        if (gm.GameResult == GameResult.Fail)
        {
            return GetUlongCutsceneId(levelFailedCutsceneIds, gm.GameResultCount);
        }
        return GetUlongCutsceneId(enterMapCutsceneIds, gm.intoMapCount);
    }

    public string GetCutsceneFinishMapCutsceneId(string key)
    {
        return GetStringCutsceneId(cutsceneFinishCutsceneIds, key);
    }

    /// <summary>
    /// Looks up the exact count, then row 0 as a default, else returns empty. Example: with rows 0
    /// and 3, count 3 picks from row 3 and count 5 picks from row 0; with only row 3, count 5 gives
    /// an empty string.
    /// </summary>
    public string GetUlongCutsceneId(Dictionary<ulong, List<string>> dic, ulong count)
    {
        if (dic.ContainsKey(count))
        {
            return GetCutsceneId(dic[count]);
        }
        if (dic.ContainsKey(0))
        {
            return GetCutsceneId(dic[0]);
        }
        return string.Empty;
    }

    public string GetStringCutsceneId(Dictionary<string, List<string>> dic, string key)
    {
        if (dic.ContainsKey(key))
        {
            return GetCutsceneId(dic[key]);
        }
        return string.Empty;
    }

    public string GetCutsceneId(List<string> values)
    {
        if (values.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to Count
            // - 1. An empty list gives an empty string instead.
            return values[UnityEngine.Random.Range(0, values.Count)];
        }
        return string.Empty;
    }

    private Dictionary<string, MTJSONObject> GetRawData(string confName)
    {
        // Returns the dictionary of the named config; the Read methods log and stop when it is
        // null.
        var configs = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        return configs;
    }

    private void ReadLimitData()
    {
        Dictionary<string, MTJSONObject> configs = GetRawData("FeedbackLimit");
        if (configs == null)
        {
            MTDebug.LogError("FeedbackConfig::ReadLimitData: Config is null.");
            return;
        }
        // Only logged: reading continues with whichever top-level object the enumerator yields
        // first.
        if (configs.Count != 1)
        {
            MTDebug.LogError("FeedbackConfig::ReadLimitData: Config should has only one object.");
        }
        var enumerator = configs.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> raw = enumerator.Current.Value.dict;
        if (raw.Count > 0)
        {
            if (raw.ContainsKey("TaskBuild"))
            {
                MTJSONObject item = raw["TaskBuild"];
                // Each entry of the stringKeys array is one task id added to the set; duplicates
                // collapse into one.
                for (int i = 0; i < item["stringKeys"].count; i++)
                {
                    buildTaskLimit.Add(item["stringKeys"].list[i].s);
                }
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadLimitData: Config has no items.");
        }
    }

    private void ReadUlongData(Dictionary<ulong, List<string>> dic, string confName)
    {
        Dictionary<string, MTJSONObject> configs = GetRawData(confName);
        if (configs == null)
        {
            MTDebug.LogError("FeedbackConfig::ReadUlongData: Config is null. confName = " + confName);
            return;
        }
        if (configs.Count != 1)
        {
            MTDebug.LogError("FeedbackConfig::ReadUlongData: Config should has only one object. confName = " + confName);
        }
        var enumerator = configs.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> raw = enumerator.Current.Value.dict;
        if (raw.Count > 0)
        {
            enumerator = raw.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // The key must parse as an unsigned integer, otherwise ulong.Parse throws. Two
                // spellings of one number, such as "3" and "03", map to the same key: the first is
                // kept and the later one is logged and skipped.
                ulong key = ulong.Parse(enumerator.Current.Key);
                if (dic.ContainsKey(key))
                {
                    MTDebug.LogError("FeedbackConfig::ReadUlongData: Config should has same key = " + key + ", confName = " + confName);
                    continue;
                }
                List<string> values = new List<string>();
                MTJSONObject item = enumerator.Current.Value;
                // Each row's cutscene array becomes the candidate list, in config order. An empty
                // array yields a row that always resolves to an empty string.
                for (int i = 0; i < item["cutscene"].count; i++)
                {
                    values.Add(item["cutscene"].list[i].s);
                }
                dic.Add(key, values);
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadUlongData: Config has no items. confName = " + confName);
        }
    }

    private void ReadStringData(Dictionary<string, List<string>> dic, string confName)
    {
        Dictionary<string, MTJSONObject> configs = GetRawData(confName);
        if (configs == null)
        {
            MTDebug.LogError("FeedbackConfig::ReadStringData: Config is null. confName = " + confName);
            return;
        }
        if (configs.Count != 1)
        {
            MTDebug.LogError("FeedbackConfig::ReadStringData: Config should has only one object. confName = " + confName);
        }
        var enumerator = configs.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> raw = enumerator.Current.Value.dict;
        if (raw.Count > 0)
        {
            enumerator = raw.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // String keys come straight from a dictionary, so within one read they are
                // distinct; the ContainsKey check only catches keys already present in the table.
                string key = enumerator.Current.Key;
                if (dic.ContainsKey(key))
                {
                    MTDebug.LogError("FeedbackConfig::ReadStringData: Config should has same key = " + key + ", confName = " + confName);
                    continue;
                }
                List<string> values = new List<string>();
                MTJSONObject item = enumerator.Current.Value;
                for (int i = 0; i < item["cutscene"].count; i++)
                {
                    values.Add(item["cutscene"].list[i].s);
                }
                dic.Add(key, values);
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadStringData: Config has no items. confName = " + confName);
        }
    }
}
