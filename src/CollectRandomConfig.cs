using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// How many of a board's possible collections of each type show up in a play: the seed's "collR"
/// maps a CollectionType number to a count. A type with no count shows all its possible ones.
/// Collections marked inevitable always show and impossible ones never do.
/// </summary>
public class CollectRandomConfig
{
    private Dictionary<CollectionType, int> _counts = new Dictionary<CollectionType, int>();

    private Dictionary<CollectionType, int> _possibleCounts = new Dictionary<CollectionType, int>();

    public void ParseJson(Dictionary<string, MTJSONObject> json)
    {
        MTJSONObject collR;
        if (!json.TryGetValue("collR", out collR) || !collR.isDict)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> pair in collR.dict)
        {
            int type;
            if (int.TryParse(pair.Key, out type))
            {
                _counts[(CollectionType)type] = pair.Value.i;
            }
        }
    }

    /// <summary>
    /// Adds a board's collections, so the types it holds are known.
    /// </summary>
    public void ParseConfig(List<CollectionConfig> collections)
    {
        for (int i = 0; i < collections.Count; i++)
        {
            CollectionConfig conf = collections[i];
            int count;
            _possibleCounts.TryGetValue(conf.type, out count);
            if (conf.occurrence == CollectionConfig.OCCURRENCE_POSSIBLE)
            {
                count++;
            }
            _possibleCounts[conf.type] = count;
        }
    }

    /// <summary>
    /// Picks the collections of one board for a play: the inevitable ones and, per type, the
    /// configured number of possible ones at random.
    /// </summary>
    public List<CollectionConfig> PickCollections(List<CollectionConfig> collections)
    {
        List<CollectionConfig> picked = new List<CollectionConfig>();
        Dictionary<CollectionType, List<CollectionConfig>> possible = new Dictionary<CollectionType, List<CollectionConfig>>();
        for (int i = 0; i < collections.Count; i++)
        {
            CollectionConfig conf = collections[i];
            if (conf.occurrence == CollectionConfig.OCCURRENCE_INEVITABLE)
            {
                picked.Add(conf);
            }
            else if (conf.occurrence == CollectionConfig.OCCURRENCE_POSSIBLE)
            {
                List<CollectionConfig> list;
                if (!possible.TryGetValue(conf.type, out list))
                {
                    list = new List<CollectionConfig>();
                    possible.Add(conf.type, list);
                }
                list.Add(conf);
            }
        }
        foreach (KeyValuePair<CollectionType, List<CollectionConfig>> pair in possible)
        {
            List<CollectionConfig> list = pair.Value;
            int count;
            if (!_counts.TryGetValue(pair.Key, out count))
            {
                count = list.Count;
            }
            list.RandomShuffle();
            for (int i = 0; i < count && i < list.Count; i++)
            {
                picked.Add(list[i]);
            }
        }
        return picked;
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject counts = MTJSONObject.CreateDict();
        foreach (KeyValuePair<CollectionType, int> pair in _possibleCounts)
        {
            int count;
            if (!_counts.TryGetValue(pair.Key, out count))
            {
                count = pair.Value;
            }
            counts.Add(((int)pair.Key).ToString(), count);
        }
        foreach (KeyValuePair<CollectionType, int> pair in _counts)
        {
            if (!_possibleCounts.ContainsKey(pair.Key))
            {
                counts.Add(((int)pair.Key).ToString(), pair.Value);
            }
        }
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("collR", counts);
        return json;
    }
}
