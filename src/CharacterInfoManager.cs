/*
 * Tracks which characters and fun facts the player has unlocked by finishing tasks, and which
 * characters have unseen info. OnTaskFinished matches a task id against the character and fun-fact
 * tables in CharacterInfoConfig.Current and fills the in-memory infos map. With newly set, it also
 * flags the character in the user's KnownCharacters. Each such flag raises CHARACTER_INFO_UPDATED
 * through CharacterInfoModel. GetKnownCharacterList then reads infos together with those flags to
 * build the list of characters to display.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Data;


public class CharacterInfoManager
{
    /// <summary>
    /// Keyed by character id. Entries are only ever added, never removed, so calling OnTaskFinished
    /// again for the same task leaves the map unchanged.
    /// </summary>
    public Dictionary<string, CharacterInfoDataBasedOnTask> infos;
    /// <summary>
    /// Event name raised by the CharacterInfoModel.NewInfoToCheck setter each time the flag is
    /// assigned.
    /// </summary>
    public static string CHARACTER_INFO_UPDATED = "CHARACTER_INFO_UPDATED";

    public CharacterInfoManager()
    {
        infos = new Dictionary<string, CharacterInfoDataBasedOnTask>();
    }

    /// <summary>
    /// Read from CharacterInfoConfig.Current on every access rather than cached, so it always
    /// reflects the current config instance.
    /// </summary>
    private CharacterInfoConfig Conf
    {
        get
        {
            return CharacterInfoConfig.Current;
        }
    }

    private static CharacterInfoManager _current;
    /// <summary>
    /// Created lazily on the first access and shared from then on.
    /// </summary>
    public static CharacterInfoManager Current
    {
        get
        {
            if (_current == null)
            {
                _current = new CharacterInfoManager();
            }
            return _current;
        }
    }

    /// <summary>
    /// Replays every finished task with newly left false, so infos is rebuilt from the user's
    /// progress without setting any new-info flags or raising events.
    /// </summary>
    public void UpdateCharacterInfosThroughTask()
    {
        List<string> tasks = QuabeRex.Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Finish); 

        for (int i = 0; i < tasks.Count; i++)
        {
            OnTaskFinished(tasks[i]);
        }

        var e = infos.GetEnumerator();
        while (e.MoveNext())
        {
        }
    }


    /// <summary>
    /// The result is keyed by each character's configured screenIndex and holds the id paired with
    /// its unseen-info flag. For example, a character with screenIndex 2 and NewInfoToCheck true
    /// gives 2 -&gt; (id, true). A character missing from KnownCharacters gets false.
    /// </summary>
    public Dictionary<int, KeyValuePair<string, bool>> GetKnownCharacterList()
    {
        // this is where new characters would be added in for display(by the screen index)
        Dictionary<int, KeyValuePair<string, bool>> chList = new Dictionary<int, KeyValuePair<string, bool>>();

        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        var e = infos.GetEnumerator();
        while (e.MoveNext())
        {
            string chId = e.Current.Key;

            // Every character in infos must also have an entry in Conf.characterInfos; otherwise
            // this dictionary lookup throws.
            int screenIndex = Conf.characterInfos[chId].screenIndex;
            bool newInfo = false;

            CharacterInfoModel ch;
            if (user.KnownCharacters.TryGetValue(chId, out ch))
            {
                newInfo = ch.NewInfoToCheck;
            }

            // Two characters that share a screenIndex make Add throw, so screen indices must be
            // unique among the known characters.
            chList.Add(screenIndex, new KeyValuePair<string, bool>(chId, newInfo));
        }

        return chList;
    }

    /// <summary>
    /// this function would be called when new task is finished, to refresh the info for newly updated character; or a new character was added
    /// </summary>
    /// <param name="taskId"></param>
    public void OnTaskFinished(string taskId, bool newly = false)
    {
        // With no user loaded, nothing is recorded, not even into infos.
        UserModel model = QuabeRex.Singleton<GameManager>.Instance.User;
        if (model == null)
        {
            return;
        }

        // a new character was added
        var e = Conf.characterInfos.GetEnumerator();
        // First pass: every character entry whose bundleTaskId equals taskId is unlocked. Several
        // entries may match one task.
        while (e.MoveNext())
        {
            CharacterInfoItem item = e.Current.Value;
            if (item.bundleTaskId == taskId)
            {
                string chId = item.characterId;
                // Guarded so a replayed task does not make Add throw on an existing key.
                if (!infos.ContainsKey(chId))
                {
                    CharacterInfoDataBasedOnTask newCh = new CharacterInfoDataBasedOnTask(chId);
                    infos.Add(chId, newCh);

                
                }
                // The user model entry is created on demand so that the flag can be stored for a
                // character seen for the first time.
                if (newly)
                {
                    CharacterInfoModel chm;
                    if (!model.KnownCharacters.TryGetValue(chId, out chm))
                    {
                        chm = new CharacterInfoModel();
                        model.KnownCharacters.Add(chId, chm);
                    }
                    // Assigning through the property raises CHARACTER_INFO_UPDATED, even if the
                    // flag was already true.
                    chm.NewInfoToCheck = true;
                }
            }
        }

        // some new funfacts unlocked
        var e2 = Conf.funfacts.GetEnumerator();
        // Second pass: fun facts tied to this task. Their character is added to infos even if the
        // first pass did not unlock it.
        while (e2.MoveNext())
        {
            FunFactItem item = e2.Current.Value;
            if (item.bundleTaskId == taskId)
            {
                CharacterInfoDataBasedOnTask info;
                string chId = item.characterId;
                if(!infos.TryGetValue(chId, out info))
                {
                    info = new CharacterInfoDataBasedOnTask(chId);
                    infos.Add(chId, info);
                }

                // Keeps funfactsKnown free of duplicates when the same task is processed again.
                if (!info.funfactsKnown.Contains(item.funFactId))
                {
                    info.funfactsKnown.Add(item.funFactId);
                }

 
                if (newly)
                {
                    CharacterInfoModel chm;
                    if (!model.KnownCharacters.TryGetValue(chId, out chm))
                    {
                        chm = new CharacterInfoModel();
                        model.KnownCharacters.Add(chId, chm);
                    }
                    chm.NewInfoToCheck = true;
                }
            }
        }
    }
}


/// <summary>
/// the data derived from tasks.
/// </summary>
public class CharacterInfoDataBasedOnTask
{
    public string characterId;
    public List<string> funfactsKnown;

    public CharacterInfoDataBasedOnTask(string characterId)
    {
        this.characterId = characterId;
        funfactsKnown = new List<string>();
    }

    /// <summary>
    /// Lists the id followed by the known fun facts separated by spaces, e.g.
    /// "[CharacterInfoDataBasedOnTask] id:a f1 f2".
    /// </summary>
    public override string ToString()
    {
        string s = string.Format("[CharacterInfoDataBasedOnTask] id:{0}", characterId);
        for (int i = 0; i < funfactsKnown.Count; i++)
        {
            s = s + " " + funfactsKnown[i];
        }

        return s;
    }
}


/// <summary>
/// mutable data in user_data, readable/writable
/// </summary>
public class CharacterInfoModel
{
    private bool _newInfoToCheck;
    /// <summary>
    /// The setter raises CHARACTER_INFO_UPDATED on every assignment, including when the value does
    /// not change.
    /// </summary>
    public bool NewInfoToCheck { 
            get
            {
                return _newInfoToCheck;
            }
            set
            {
                _newInfoToCheck = value;
                QuabeRex.EventManager.ExecuteEvent(CharacterInfoManager.CHARACTER_INFO_UPDATED);
            }
        }

    /// <summary>
    /// Writes the backing field directly, so clearing the flag here raises no event.
    /// </summary>
    public void Reset()
    {
        _newInfoToCheck = false;
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // When "infoChecked" is absent, the current value is passed as the fallback, so the flag
        // stays as it is. No event is raised.
        _newInfoToCheck = curJson.GetBool("infoChecked", _newInfoToCheck);

    }

    public QuabeRex.Utils.MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        // Uses the same "infoChecked" key that DeserializeFromJson reads, so the flag round-trips.
        json.Set("infoChecked", _newInfoToCheck );

        return json;
    }
}
