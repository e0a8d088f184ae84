/*
 * Holds the skin data. SkinItem describes one configured skin variant, identified by id and index,
 * with its cost, unlock flags, affected map objects and cutscenes. SkinStatus tracks, per skin id,
 * which indexes a user has unlocked, owns, has newly unlocked and currently wears, and round-trips
 * this through JSON. SkinConfig is a lazily created singleton that Init fills from the
 * "SkinGroupConfig" and "SkinConfig" game configs. Owning implies unlocked: GotSkin unlocks before
 * owning, and deserializing adds owned and current indexes to the unlocked set.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

[System.Serializable]
public class SkinItem
{
    public string id;

    public int index;

    public bool unlockByVisit;

    public bool initFree;

    public int coinCost;

    /// <summary>
    /// Ids of the environment objects that display this variant; SetSkinEvent applies the skin to
    /// each of them.
    /// </summary>
    public List<string> objs = new List<string>();

    public string icon;

    public string[] cutsceneIds;

    public SkinItem(string id_, int index_)
    {
        id = id_;
        index = index_;
    }

    public string Name
    {
        get
        {
            // Localisation key "skin.name." followed by GetKey, for example "skin.name.sofa_2".
            return LangConfig.Current.GetLangByKey("skin.name." + GetKey());
        }
    }

    public string CutsceneId
    {
        get
        {
            if (cutsceneIds.Length > 0)
            {
                // Range with int arguments excludes its upper bound, so every entry can be picked.
                // An empty array yields string.Empty.
                return cutsceneIds[UnityEngine.Random.Range(0, cutsceneIds.Length)];
            }
            return string.Empty;
        }
    }

    public string GetKey()
    {
        return string.Format("{0}_{1}", id, index);
    }

    public static void GetIdAndIndex(string key, out string id, out int index)
    {
        // A key must split into exactly two parts. An id that contains '_' (e.g. "a_b_3") gives an
        // empty id and index 0, and a non-numeric index makes int.Parse throw.
        string[] s = key.Split(new char[] { '_' });
        if (s.Length != 2)
        {
            id = string.Empty;
            index = 0;
            return;
        }

        id = s[0];
        index = int.Parse(s[1]);
    }

    public static void GetItemKeyByKey(string key, out string id, out int index)
    {
        // Unlike GetIdAndIndex, the part count is not checked: at least one '_' is required, and
        // parts after the second are ignored.
        string[] s = key.Split(new char[] { '_' });
        id = s[0];
        index = int.Parse(s[1]);
    }

    public override string ToString()
    {
        return string.Format("[SkinItem] ToString index = {0}, initFree = {1}, coinCost = {2}, id = {3}, cutsceneId = {4}, unlockByVisit = {5}", index, initFree, coinCost, id, cutsceneIds.Length, unlockByVisit);
    }
}

public class SkinStatus
{
    private UserModel _user;

    private string _id;

    // 当前套装
    private int _currSkin = -1;

    // 拥有的套装
    private HashSet<int> _ownSkins = new HashSet<int>();

    // 解锁的套装
    private HashSet<int> _unlockSkins = new HashSet<int>();

    // 新解锁的套装（本地的Json存储）
    private HashSet<int> _newUnlockSkins = new HashSet<int>();

    public SkinStatus(UserModel user, string id)
    {
        _user = user;
        _id = id;
    }

    public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
    {
        // Unlocked indexes are rebuilt from JSON, then owned and current indexes are merged in, so
        // the unlocked set always covers both.
        _unlockSkins.Clear();
        if (curJson["unlockedSkins"] != null)
        {
            for (int i = 0; i < curJson["unlockedSkins"].count; ++i)
            {
                _unlockSkins.Add(curJson["unlockedSkins"][i].i);
            }
        }

        _ownSkins.Clear();
        if (curJson["ownSkins"] != null)
        {
            for (int i = 0; i < curJson["ownSkins"].count; ++i)
            {
                int index = curJson["ownSkins"][i].i;
                _ownSkins.Add(index);
                if (!_unlockSkins.Contains(index))
                {
                    _unlockSkins.Add(index);
                }
            }
        }

        _currSkin = curJson.GetInt("currSkin", -1);
        if (_currSkin != -1)
        {
            if (!_unlockSkins.Contains(_currSkin))
            {
                _unlockSkins.Add(_currSkin);
            }
        }

        // newUnlockSkins is local-only data, so a server override leaves the local set as it is.
        if (type == UserDataDeserializeType.ServerOverride)
        {
            return;
        }

        // Entries are merged into the existing set rather than replacing it.
        if (curJson["newUnlockSkins"] != null)
        {
            for (int i = 0; i < curJson["newUnlockSkins"].count; ++i)
            {
                _newUnlockSkins.Add(curJson["newUnlockSkins"][i].i);
            }
        }
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject jsonObj = MTJSONObject.CreateDict();

        MTJSONObject ownSkins = MTJSONObject.CreateList();
        foreach (var item in _ownSkins)
        {
            ownSkins.Add(item);
        }
        jsonObj.Set("ownSkins", ownSkins);


        MTJSONObject unlockedSkins = MTJSONObject.CreateList();
        foreach (var item in _unlockSkins)
        {
            unlockedSkins.Add(item);
        }
        jsonObj.Set("unlockedSkins", unlockedSkins);

        jsonObj.Set("currSkin", _currSkin);

        // A full server payload omits the local-only newUnlockSkins list.
        if (type == UserDataSerializeType.ServerFull)
        {
            return jsonObj;
        }

        MTJSONObject newUnlockSkins = MTJSONObject.CreateList();
        foreach (var item in _newUnlockSkins)
        {
            newUnlockSkins.Add(item);
        }
        jsonObj.Set("newUnlockSkins", newUnlockSkins);

        return jsonObj;
    }

    public string Id
    {
        get { return _id; }
    }

    public int CurrSkin
    {
        get
        {
            // With no stored choice, the smallest index in the group's unlocked set is returned;
            // for example, {3, 1, 4} gives 1. An empty set gives int.MaxValue, and a missing group
            // gives -1.
            if (_currSkin == -1)
            {
                SkinGroupStatus sgs = _user.GetSkinGroupStatus(SkinConfig.Current.GetGroupIdBySkinId(this.Id));
                if (sgs != null)
                {
                    int minIndex = int.MaxValue;
                    foreach (var item in sgs.UnlockSkins)
                    {
                        if (minIndex > item)
                            minIndex = item;
                    }

                    return minIndex;
                }
            }
            return _currSkin;
        }
        set
        {
            // The value is not checked against the unlocked set. Only the signed-in user's change
            // marks data for syncing.
            _currSkin = value;
            if (_user.CurrUser)
                GameManager.Instance.MarkUserDataSyncIsDirty();
        }
    }

    public bool UnlockSkin(int index, TrackGotSource source, bool newSkin)
    {
        // HashSet.Add returns false for a repeat, so the new flag and tracking happen only on the
        // first unlock.
        if (_unlockSkins.Add(index))
        {
            if (newSkin)
            {
                _newUnlockSkins.Add(index);
            }

            // Track:
            if (_user.CurrUser)
            {
                Tracker.Instance.TrackUnlockSkin(source.ToString(), this.Id, index);
            }

            return true;
        }
        return false;
    }

    public bool IsNewUnlockSkin(int index)
    {
        return _newUnlockSkins.Contains(index);
    }

    public bool RemoveNewUnlockSkin(int index)
    {
        return _newUnlockSkins.Remove(index);
    }

    public HashSet<int> UnlockSkins
    {
        get { return _unlockSkins; }
    }
    
    public HashSet<int> OwnSkins
    {
        get { return _ownSkins; }
    }

    public bool HasNewSkins
    {
        get { return _newUnlockSkins.Count > 0; }
    }

    public bool GotSkin(int index, TrackGotSource trackSource, bool newSkin)
    {
        // Unlocking first keeps the owned set a subset of the unlocked set. The return value
        // reports only whether ownership is new.
        this.UnlockSkin(index, trackSource, newSkin);
        return _ownSkins.Add(index);
    }

    public bool IsOwnSkin(int index)
    {
        return _ownSkins.Contains(index);
    }

    public bool IsInitFree()
    {
        // Checks the group's unlocked indexes against this skin's owned set: true when the user
        // owns none of them.
        SkinGroupStatus sgs = _user.GetSkinGroupStatus(SkinConfig.Current.GetGroupIdBySkinId(this.Id));
        foreach (var item in sgs.UnlockSkins)
        {
            if (this.IsOwnSkin(item))
                return false;
        }
        return true;
    }

    public void Reset()
    {
        // Restores the "no choice" state, so CurrSkin falls back to the group default again.
        _currSkin = -1;
        _ownSkins.Clear();
        _unlockSkins.Clear();
        _newUnlockSkins.Clear();
    }

    public override string ToString()
    {
        string ownSkinsStr = string.Empty;
        foreach (var item in _ownSkins)
        {
            ownSkinsStr += item + ";";
        }

        string unlockSkinsStr = string.Empty;
        foreach (var item in _unlockSkins)
        {
            unlockSkinsStr += item + ";";
        }

        return string.Format("[SkinStatus: Id={0}, CurrSkin={1}, OwnSkin = {2}, UnlockSkins = {3}]", _id, _currSkin, ownSkinsStr, unlockSkinsStr);
    }
}

public class SkinConfig
{
    private static SkinConfig _instance;

    /// <summary>
    /// Skin id to its variants, in config order; lookups by index scan this list.
    /// </summary>
    private Dictionary<string, List<SkinItem>> _items = new Dictionary<string, List<SkinItem>>();
    /// <summary>
    /// Each skin id belongs to one group; the first group that claims it wins.
    /// </summary>
    private Dictionary<string, string> _skinIdToGroupId = new Dictionary<string, string>();
    private Dictionary<string, SkinGroupItem> _groupItems = new Dictionary<string, SkinGroupItem>();

    private SkinConfig()
    {
    }

    /// <summary>
    /// Created on first access; its lookups are empty until Init runs.
    /// </summary>
    public static SkinConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SkinConfig();
            }

            return _instance;
        }
    }

    public Dictionary<string, List<SkinItem>>.KeyCollection GetItemKeys()
    {
        return _items.Keys;
    }

    /// <summary>
    /// Accepts "id_index" keys such as "sofa_2"; malformed keys fall back to an empty id and index
    /// 0 and usually return null.
    /// </summary>
    public SkinItem GetItem(string key)
    {
        string id;
        int index;
        SkinItem.GetIdAndIndex(key, out id, out index);
        return GetItem(id, index);
    }

    public SkinItem GetItem(string key, int index)
    {
        // Linear search by SkinItem.index, not by list position; returns null for an unknown id or
        // index.
        if (_items.ContainsKey(key))
        {
            for (int i = 0; i < _items[key].Count; ++i)
            {
                if (_items[key][i].index == index)
                {
                    return _items[key][i];
                }
            }
        }
        return null;
    }

    public bool IsActive(string key, UserModel user)
    {
        bool active = false;
        List<SkinItem> skinItem = GetItems(key);
        // Only the first variant's objs are checked, and every one must be active. A skin with no
        // variants is inactive.
        if (skinItem.Count > 0)
        {
            active = true;
            SkinItem item = skinItem[0];
            for (int j = 0; j < item.objs.Count; j++)
            {
                // Every listed object id must be present in MapObjectConfig.
                if (!MapObjectConfig.Current.GetItem(item.objs[j]).IsActive(user))
                {
                    active = false;
                    break;
                }
            }
        }

        return active; 
    }
    
    public List<SkinItem> GetItems(string key)
    {
        if (_items.ContainsKey(key))
        {
            // Returns the stored list itself, so changes by a caller alter the config. Unknown ids
            // get a new empty list.
            return _items[key];
        }

        return new List<SkinItem>();
    }

    public SkinGroupItem GetGroupItems(string key)
    {
        if (_groupItems.ContainsKey(key))
        {
            return _groupItems[key];
        }

        return null;
    }

    public string GetGroupIdBySkinId(string id)
    {
        if (_skinIdToGroupId.ContainsKey(id))
        {
            return _skinIdToGroupId[id];
        }
        return null;
    }

    public void Init()
    {
        // All three maps are cleared so Init can be called again to rebuild. Groups load before
        // skins.
        _skinIdToGroupId.Clear();
        _groupItems.Clear();
        _items.Clear();

        {
            string key = "SkinGroupConfig";
            Dictionary<string, MTJSONObject> config = GameConfig.Instance.GetConfig(key, true).dict;

            if (config != null)
            {
                // Only the first top-level entry is read; the others are ignored after the error
                // is logged.
                if (config.Count != 1)
                {
                    MTDebug.LogError("[SkinConfig] Init SkinGroupConfig should has only one object.");
                }

                Dictionary<string, MTJSONObject>.Enumerator dictIter = config.GetEnumerator();
                dictIter.MoveNext();
                var value = dictIter.Current.Value;

                Dictionary<string, MTJSONObject> dict = value.dict;
                if (dict.Count > 0)
                {
                    dictIter = dict.GetEnumerator();
                    List<int> indexs = new List<int>();
                    Dictionary<int, HashSet<int>> mutex = new Dictionary<int, HashSet<int>>();

                    while (dictIter.MoveNext())
                    {
                        MTJSONObject item = dictIter.Current.Value;
                        string id = dictIter.Current.Key;
                        SkinGroupItem groupItem = new SkinGroupItem(id);

                        // Scratch collections are shared across groups, so they must be cleared
                        // before each group.
                        indexs.Clear();
                        mutex.Clear();

                        if (item["index"].count < GameConfig.SKINGROUP_INIT_COUNT)
                        {
                            MTDebug.LogError("[SkinConfig] _skinIdToGroupId error index.count = " + item["index"].count + ", GameConfig.SKINGROUP_INIT_COUNT = " + GameConfig.SKINGROUP_INIT_COUNT);
                        }

                        for (int j = 0; j < item["skinIds"].count; j++)
                        {
                            string skinId = item["skinIds"].Get(j).s;
                            groupItem.skinIds.Add(skinId);
                            // The skin id stays mapped to the earlier group, but it is still
                            // listed in this group's skinIds.
                            if (_skinIdToGroupId.ContainsKey(skinId))
                            {
                                MTDebug.LogError("[SkinConfig] _skinIdToGroupId error skinId = " + skinId + ", id = " + id + ", id2 = " + _skinIdToGroupId[skinId]);
                            }
                            else
                            {
                                _skinIdToGroupId.Add(skinId, id);
                            }
                        }

                        for (int j = 0; j < item["index"].count; j++)
                        {
                            indexs.Add(item["index"].Get(j).i);
                        }

                        for (int j = 0; j < item["mutex"].count; j++)
                        {
                            // Each mutex entry is a pair of indexes.
                            int one = item["mutex"].Get(j).Get(0).i;
                            int two = item["mutex"].Get(j).Get(1).i;
                            HashSet<int> set;
                            if (!mutex.TryGetValue(one, out set))
                            {
                                set = new HashSet<int>();
                                mutex.Add(one, set);
                            }
                            // Pairs are stored both ways: [2, 5] adds 5 to the set for 2 and 2 to
                            // the set for 5.
                            set.Add(two);

                            if (!mutex.TryGetValue(two, out set))
                            {
                                set = new HashSet<int>();
                                mutex.Add(two, set);
                            }
                            set.Add(one);
                        }

                        groupItem.GenerateAllIndexGroups(indexs, mutex);

                        // A group with more indexes than the initial count is expected to yield at
                        // least two index groups.
                        if (indexs.Count > GameConfig.SKINGROUP_INIT_COUNT
                            && groupItem.AllIndexGroups.Count < 2)
                        {
                            MTDebug.LogError("[SkinConfig] Init SkinGroupConfig groupItem.AllIndexGroups.Count < 2. groupItem.id = " + groupItem.id);
                        }

                        _groupItems.Add(id, groupItem);
                    }
                }
                else
                {
                    MTDebug.LogError("[SkinConfig] Init SkinGroupConfig has no items.");
                }
            }
            else
            {
                MTDebug.LogError("[SkinConfig] Init SkinGroupConfig is null");
            }
        }

        {
            string key = "SkinConfig";
            Dictionary<string, MTJSONObject> config = GameConfig.Instance.GetConfig(key, true).dict;

            if (config != null)
            {
                if (config.Count != 1)
                {
                    MTDebug.LogError("[SkinConfig] Init SkinConfig should has only one object.");
                }

                Dictionary<string, MTJSONObject>.Enumerator dictIter = config.GetEnumerator();
                dictIter.MoveNext();
                var value = dictIter.Current.Value;

                Dictionary<string, MTJSONObject> dict = value.dict;
                if (dict.Count > 0)
                {
                    dictIter = dict.GetEnumerator();

                    while (dictIter.MoveNext())
                    {
                        MTJSONObject item = dictIter.Current.Value;

                        // The id and index come from the entry's fields, not its dictionary key,
                        // so entries with the same id are collected into one list.
                        string id = item.GetString("id", string.Empty);
                        int index = item.GetInt("index", 0);

                        if (!_items.ContainsKey(id))
                        {
                            _items.Add(id, new List<SkinItem>());
                        }

                        SkinItem skinItem = new SkinItem(id, index);
                        skinItem.initFree = item.GetBool("initFree", false);
                        skinItem.unlockByVisit = item.GetBool("unlockByVisit", false);
                        skinItem.coinCost = item.GetInt("coin", 0);
                        // Stored as "areaId/icon", for example "garden/sofa_icon".
                        skinItem.icon = item.GetString("areaId", string.Empty) + "/" + item.GetString("icon", string.Empty);
                        // Sized from the cutscene list, so an entry without cutscenes gets an
                        // empty array rather than null.
                        skinItem.cutsceneIds = new string[item["cutscene"].count];
                        for (int j = 0; j < item["cutscene"].count; j++)
                        {
                            skinItem.cutsceneIds[j] = item["cutscene"].Get(j).s;
                        }
                        for (int j = 0; j < item["objs"].count; j++)
                        {
                            skinItem.objs.Add(item["objs"].Get(j).s);
                        }
                        _items[id].Add(skinItem);
                    }
                }
                else
                {
                    MTDebug.LogError("[SkinConfig] Init SkinConfig has no items.");
                }
            }
            else
            {
                MTDebug.LogError("[SkinConfig] Init SkinConfig is null");
            }
        }

    }

    public void DebugInfo()
    {
        Dictionary<string, string>.Enumerator skinIdToGroupIdIter = _skinIdToGroupId.GetEnumerator();
        while (skinIdToGroupIdIter.MoveNext())
        {
        }

        Dictionary<string, SkinGroupItem>.Enumerator groupItemsIter = _groupItems.GetEnumerator();
        while (groupItemsIter.MoveNext())
        {
        }

        Dictionary<string, List<SkinItem>>.Enumerator itemsIter = _items.GetEnumerator();
        while (itemsIter.MoveNext())
        {
        }
    }
}
