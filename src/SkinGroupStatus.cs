/*
 * Tracks which skins of one skin group are unlocked. The group is found by its id, and up to three
 * skin indices are kept in a set. After construction and after loading JSON, CheckUnlockSkins asks
 * the group's config to fill the set. Nothing happens if the set already holds three skins or the
 * group is unknown. The set is saved as a JSON list of ints.
 */
using QuabeRex.Utils;
using UnityEngine;
using System.Collections.Generic;

public class SkinGroupStatus
{
    private UserModel _user;
    private string _id;
    /// <summary>
    /// A HashSet, so duplicate indices from the config or from JSON collapse into a single entry.
    /// </summary>
    private HashSet<int> _unlockSkins = new HashSet<int>();

    public SkinGroupStatus(UserModel user, string id)
    {
        _user = user;
        _id = id;
        CheckUnlockSkins();
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        _unlockSkins.Clear();
        if (curJson["unlockedSkins"] != null)
        {
            // Reads at most the first three saved entries. Any extra ones are ignored.
            int groupCount = Mathf.Min(curJson["unlockedSkins"].count, 3);
            for (int i = 0; i < groupCount; ++i)
            {
                _unlockSkins.Add(curJson["unlockedSkins"][i].i);
            }
        }
        // Runs after loading so that a save with fewer than three skins gets filled up.
        CheckUnlockSkins();
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject aResult = MTJSONObject.CreateDict();

        MTJSONObject subDict = MTJSONObject.CreateList();
        foreach (var item in _unlockSkins)
        {
            subDict.Add(item);
        }
        aResult.Set("unlockedSkins", subDict);
        return aResult;
    }

    public string Id
    {
        get
        {
            return _id;
        }
    }

    /// <summary>
    /// Returns the live set, so changes made by a caller also change what is saved.
    /// </summary>
    public HashSet<int> UnlockSkins
    {
        get
        {
            return _unlockSkins;
        }
    }

    public void CheckUnlockSkins()
    {
        // Three is the full count. A full set skips the config lookup.
        if (_unlockSkins.Count == 3)
        {
            return;
        }
        SkinGroupItem group = SkinConfig.Current.GetGroupItems(Id);
        if (group == null)
        {
            return;
        }

        // The set is passed by ref, so RandomIndexGroups works on the set this object holds.
        group.RandomIndexGroups(ref _unlockSkins);
    }

    public override string ToString()
    {
        string skinKesy = string.Empty;
        foreach (var item in _unlockSkins)
        {
            // Each index is followed by a semicolon. For example, {1, 4} gives "1;4;".
            skinKesy = skinKesy + item + ";";
        }

        return string.Format("[SkinGroupStatus: Id={0}, UnlockSkins={1}]",
            _id, skinKesy);
    }
}
