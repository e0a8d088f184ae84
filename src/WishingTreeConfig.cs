using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The wishing tree stages of the WishingTreeConf config, ordered by tree version (1, 2, ...), so
/// items[treeVersion - 1] is the stage of that version.
/// </summary>
public class WishingTreeConfig
{
    private static WishingTreeConfig _instance;
    public List<WishingTreeConfigItem> items = new List<WishingTreeConfigItem>();

    private WishingTreeConfig()
    {
    }

    public static WishingTreeConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WishingTreeConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The stage the tap count falls in; taps past the last stage stay on it.
    /// </summary>
    public WishingTreeConfigItem GetCurTreeConfigItem(int tapsCount)
    {
        // Gives the first stage whose maxTaps is greater than the count.
        for (int i = 0; i < items.Count; i++)
        {
            if (tapsCount < items[i].maxTaps)
            {
                return items[i];
            }
        }
        // An empty list gives null.
        return items.Count > 0 ? items[items.Count - 1] : null;
    }

    public void Init()
    {
        // Cleared so that calling Init again does not add the stages twice.
        items.Clear();

        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig("WishingTreeConf", true);
        if (config == null || config.count == 0)
        {
            MTDebug.LogError("[WishingTreeConfig] Init Config is null");
            return;
        }

        // Only the first top-level entry is read, and its values are the rows; the count check
        // above makes sure MoveNext finds one.
        Dictionary<string, MTJSONObject>.Enumerator rootEnumerator = config.dict.GetEnumerator();
        rootEnumerator.MoveNext();
        foreach (MTJSONObject row in rootEnumerator.Current.Value.dict.Values)
        {
            WishingTreeConfigItem item = new WishingTreeConfigItem();
            item.treeVersion = row.GetInt("TreeVersion");
            item.maxTaps = row.GetInt("MaxTaps");
            item.tapsPerRibbon = row.GetInt("TapsPerRibbon");
            items.Add(item);
        }
        // The sort comes before the running sums below, because they build on the stage order.
        items.Sort((x, y) => x.treeVersion.CompareTo(y.treeVersion));

        int minTaps = 0;
        int ribbons = 0;
        foreach (WishingTreeConfigItem item in items)
        {
            item.minTaps = minTaps;
            item.realRibbonCountMin = ribbons;
            // Integer division drops leftover taps. Example: maxTaps 10 and 30 with tapsPerRibbon
            // 5 and 4 give ribbon starts 0 and 2, and the second stage adds 5.
            ribbons += (item.maxTaps - minTaps) / item.tapsPerRibbon;
            minTaps = item.maxTaps;
        }
    }
}
