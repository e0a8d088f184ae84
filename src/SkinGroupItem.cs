using System.Collections.Generic;

/// <summary>
/// A group of skin ids (SkinGroupConfig) that unlock the same variant indexes. AllIndexGroups
/// holds every set of GameConfig.SKINGROUP_INIT_COUNT indexes (all of them when there are fewer)
/// that contains no mutex pair; a user's group starts with one of these sets, picked at random.
/// </summary>
public class SkinGroupItem
{
    public string id;
    public List<string> skinIds = new List<string>();
    private List<HashSet<int>> _allIndexGroups = new List<HashSet<int>>();

    public SkinGroupItem(string id_)
    {
        id = id_;
    }

    public List<HashSet<int>> AllIndexGroups
    {
        get { return _allIndexGroups; }
    }

    public void GenerateAllIndexGroups(List<int> indexs, Dictionary<int, HashSet<int>> mutex)
    {
        _allIndexGroups.Clear();
        int size = System.Math.Min(GameConfig.SKINGROUP_INIT_COUNT, indexs.Count);
        AddIndexGroups(indexs, mutex, 0, size, new List<int>());
    }

    private void AddIndexGroups(List<int> indexs, Dictionary<int, HashSet<int>> mutex, int start, int size, List<int> group)
    {
        if (group.Count == size)
        {
            _allIndexGroups.Add(new HashSet<int>(group));
            return;
        }
        for (int i = start; i < indexs.Count; i++)
        {
            int index = indexs[i];
            HashSet<int> excluded;
            if (group.Exists(g => mutex.TryGetValue(g, out excluded) && excluded.Contains(index)))
            {
                continue;
            }
            group.Add(index);
            AddIndexGroups(indexs, mutex, i + 1, size, group);
            group.RemoveAt(group.Count - 1);
        }
    }

    /// <summary>
    /// Replaces the set with a random index group, chosen among the groups that keep the indexes
    /// already in it when there are such groups.
    /// </summary>
    public void RandomIndexGroups(ref HashSet<int> unlockSkins)
    {
        HashSet<int> current = unlockSkins;
        List<HashSet<int>> groups = _allIndexGroups.FindAll(g => g.IsSupersetOf(current));
        if (groups.Count == 0)
        {
            groups = _allIndexGroups;
        }
        if (groups.Count == 0)
        {
            return;
        }
        unlockSkins = new HashSet<int>(groups[UnityEngine.Random.Range(0, groups.Count)]);
    }
}
