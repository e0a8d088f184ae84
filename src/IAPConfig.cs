/*
 * Holds the store items read from the IAP config and finds them by in-game key or by store id.
 * Init must run before the lookups, which scan items in order and return the first match or null.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The store items loaded once from the IAP config: one entry per iapKey holding IapId, type,
/// value (the default price), icon and awards, each award a "type-subType-num" code.
/// </summary>
public class IAPConfig
{
    private static IAPConfig _instance;
    public List<IAPItem> items = new List<IAPItem>();

    private IAPConfig()
    {
    }

    public static IAPConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPConfig();
            }
            return _instance;
        }
    }

    public IAPItem GetIAPItemByKey(string iapKey)
    {
        return items.Find(delegate(IAPItem item) { return item.iapKey == iapKey; });
    }

    public IAPItem GetIAPItemByID(string iapID)
    {
        return items.Find(delegate(IAPItem item) { return item.iapID == iapID; });
    }

    /// <summary>
    /// The store id the item sells under; null for no item.
    /// </summary>
    public string GetIAPIDByItem(IAPItem item)
    {
        return item == null ? null : item.iapID;
    }

    public void Init()
    {
        // If the config has no dictionary, the error is logged and items keeps whatever it held
        // before.
        Dictionary<string, MTJSONObject> config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig("IAP", true).dict;
        if (config == null)
        {
            MTDebug.LogError("IAPConfig::Init: Config is null.");
            return;
        }
        // More than one top-level object is only logged; the first one enumerated is read.
        if (config.Count != 1)
        {
            MTDebug.LogError("IAPConfig::Init: Config should has only one object.");
        }
        var enumerator = config.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> objDict = enumerator.Current.Value.dict;

        // A new list replaces the old one, so calling Init again reloads rather than appends.
        items = new List<IAPItem>(objDict.Count);
        foreach (KeyValuePair<string, MTJSONObject> entry in objDict)
        {
            MTJSONObject json = entry.Value;
            IAPItem item = new IAPItem();
            item.iapKey = entry.Key;
            // Missing fields fall back to empty text or zero, so an item can load with no store id
            // or price.
            item.iapID = json.GetString(KeyIAPEnum.IapId.ToString(), string.Empty);
            item.type = json.GetInt(KeyIAPEnum.type.ToString(), 0);
            item.defaultPrice = json.GetFloat(KeyIAPEnum.value.ToString(), 0f);
            item.icon = json.GetString(KeyIAPEnum.icon.ToString(), string.Empty);
            MTJSONObject awards = json.Get(KeyIAPEnum.awards.ToString());
            if (awards != null && awards.list != null)
            {
                for (int i = 0; i < awards.list.Count; i++)
                {
                    // Each award code string is parsed by SystemAwardItem and tagged with the IAP
                    // source.
                    item.awardItems.Add(new SystemAwardItem(awards.list[i].s, TrackGotSource.IAP));
                }
            }
            items.Add(item);
        }
    }
}
