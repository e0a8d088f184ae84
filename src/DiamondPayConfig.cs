using System.Collections.Generic;
using System.Globalization;
using QuabeRex.Utils;

/// <summary>
/// The DiamondPay config: diamondPayItems are the shop's packs in their order, the sale gifts
/// are kept apart, ordered by Grade. The gift look-ups by grade give null when no gift fits,
/// unless clamp is set: then the nearest gift there is (the highest when none is higher, the
/// lowest when none is lower, the next one up or else down for an exact grade).
/// </summary>
public class DiamondPayConfig
{
    private static DiamondPayConfig _instance;
    public List<DiamondPayItem> diamondPayItems;
    private List<DiamondPayItem> _giftItems = new List<DiamondPayItem>();

    private DiamondPayConfig()
    {
    }

    public static DiamondPayConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DiamondPayConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig("DiamondPay", true).dict;
        if (config == null)
        {
            MTDebug.LogError("DiamondPayConfig::Init: Config is null.");
            return;
        }
        if (config.Count != 1)
        {
            MTDebug.LogError("DiamondPayConfig::Init: Config should has only one object.");
        }
        var enumerator = config.GetEnumerator();
        enumerator.MoveNext();

        diamondPayItems = new List<DiamondPayItem>();
        _giftItems = new List<DiamondPayItem>();
        foreach (MTJSONObject json in enumerator.Current.Value.dict.Values)
        {
            DiamondPayItem item = new DiamondPayItem(json);
            (item.SaleType != 0 ? _giftItems : diamondPayItems).Add(item);
        }
        diamondPayItems.Sort(delegate(DiamondPayItem a, DiamondPayItem b) { return a.order.CompareTo(b.order); });
        _giftItems.Sort(delegate(DiamondPayItem a, DiamondPayItem b) { return a.Grade.CompareTo(b.Grade); });
        foreach (DiamondPayItem gift in _giftItems)
        {
            gift.SetOriginalPriceItem(diamondPayItems.Find(delegate(DiamondPayItem item) { return item.Grade == gift.Grade; }));
        }
    }

    /// <summary>
    /// A shop pack or a gift; null for an empty or unknown key.
    /// </summary>
    public DiamondPayItem GetPayItem(string iapKey)
    {
        if (string.IsNullOrEmpty(iapKey) || diamondPayItems == null)
        {
            return null;
        }
        DiamondPayItem item = diamondPayItems.Find(delegate(DiamondPayItem pay) { return pay.iapKey == iapKey; });
        return item ?? _giftItems.Find(delegate(DiamondPayItem pay) { return pay.iapKey == iapKey; });
    }

    public DiamondPayItem GetPayGiftItemByGrace(int grade, bool clamp)
    {
        DiamondPayItem item = _giftItems.Find(delegate(DiamondPayItem gift) { return gift.Grade == grade; });
        if (item == null && clamp)
        {
            item = GetPayGiftItemNextGrace(grade, false) ?? GetPayGiftItemPreviousGrace(grade, false);
        }
        return item;
    }

    public DiamondPayItem GetPayGiftItemNextGrace(int grade, bool clamp)
    {
        DiamondPayItem item = _giftItems.Find(delegate(DiamondPayItem gift) { return gift.Grade > grade; });
        if (item == null && clamp && _giftItems.Count > 0)
        {
            item = _giftItems[_giftItems.Count - 1];
        }
        return item;
    }

    public DiamondPayItem GetPayGiftItemPreviousGrace(int grade, bool clamp)
    {
        DiamondPayItem item = _giftItems.FindLast(delegate(DiamondPayItem gift) { return gift.Grade < grade; });
        if (item == null && clamp && _giftItems.Count > 0)
        {
            item = _giftItems[0];
        }
        return item;
    }

    /// <summary>
    /// Cheat: the gifts' intervals scaled by the factor typed in, e.g. "0.01" for 1%.
    /// </summary>
    public void Cheat_ScaleColdDownTime(string scaleText)
    {
        float scale;
        if (!float.TryParse(scaleText, NumberStyles.Float, CultureInfo.InvariantCulture, out scale) || scale < 0)
        {
            MTDebug.LogError("DiamondPayConfig::Cheat_ScaleColdDownTime: not a scale: " + scaleText);
            return;
        }
        foreach (DiamondPayItem gift in _giftItems)
        {
            gift.ScaleIntervalTime(scale);
        }
    }
}
