using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The gifts of the star-progress chest in order, read from the GiftList config when first used.
/// Each row holds its index, the star count that opens it and its awards as "Type-SubType-num".
/// </summary>
public class GiftListConfig
{
    private static GiftListConfig _instance;
    private Dictionary<int, GiftListItem> _items = new Dictionary<int, GiftListItem>();

    private GiftListConfig()
    {
        Init();
    }

    public static GiftListConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GiftListConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Null past the last gift.
    /// </summary>
    public GiftListItem GetItem(int index)
    {
        GiftListItem item;
        _items.TryGetValue(index, out item);
        return item;
    }

    private void Init()
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig("GiftList", true);
        if (config == null || config.count == 0)
        {
            MTDebug.LogError("[GiftListConfig] Init Config is null");
            return;
        }

        Dictionary<string, MTJSONObject>.Enumerator rootEnumerator = config.dict.GetEnumerator();
        rootEnumerator.MoveNext();
        foreach (MTJSONObject row in rootEnumerator.Current.Value.dict.Values)
        {
            GiftListItem item = new GiftListItem(row.GetInt("index"));
            item.star = row.GetInt("star");
            for (int i = 0; i < row["awards"].count; i++)
            {
                item.awardItems.Add(new SystemAwardItem(row["awards"].Get(i).s, TrackGotSource.TaskCompleteGift));
            }
            _items.Add(item.index, item);
        }
    }
}
