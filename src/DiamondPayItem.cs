using QuabeRex.Utils;

/// <summary>
/// One entry of the DiamondPay config: a diamond pack of the shop (SaleType 0) or a timed sale
/// gift (any other SaleType), sold as the IAP item iapKey. Grade is its PriceLevel; a gift is on
/// offer for DurationTime seconds, and the next one may come IntervalTime seconds after it ends.
/// </summary>
public class DiamondPayItem
{
    public int num;
    public int order;
    public int SaleType;
    public int Grade;
    public int ComeOutCoins;
    public int DurationTime;
    public string icon;
    public int special;
    public string iapKey;

    private int _intervalTime;
    private float _intervalScale = 1f;
    private string _originalPriceIapKey;

    public DiamondPayItem(MTJSONObject json)
    {
        num = json.GetInt(KeyDiamondPayEnum.num.ToString(), 0);
        order = json.GetInt(KeyDiamondPayEnum.order.ToString(), 0);
        SaleType = json.GetInt(KeyDiamondPayEnum.SaleType.ToString(), 0);
        Grade = json.GetInt(KeyDiamondPayEnum.PriceLevel.ToString(), 0);
        ComeOutCoins = json.GetInt(KeyDiamondPayEnum.ComeOutCoins.ToString(), 0);
        DurationTime = json.GetInt(KeyDiamondPayEnum.DurationTime.ToString(), 0);
        _intervalTime = json.GetInt(KeyDiamondPayEnum.IntervalTime.ToString(), 0);
        icon = json.GetString(KeyDiamondPayEnum.icon.ToString(), string.Empty);
        special = json.GetInt(KeyDiamondPayEnum.special.ToString(), 0);
        iapKey = json.GetString(KeyDiamondPayEnum.iapKey.ToString(), string.Empty);
    }

    /// <summary>
    /// The store id of the shop pack of the same PriceLevel, whose price is what the gift would
    /// cost without its sale; empty when there is none.
    /// </summary>
    public string originalPriceIapId
    {
        get
        {
            IAPItem item = IAPConfig.Current.GetIAPItemByKey(_originalPriceIapKey);
            return item == null ? string.Empty : item.iapID;
        }
    }

    public int GetIntervalTime()
    {
        return (int)(_intervalTime * _intervalScale);
    }

    internal void SetOriginalPriceItem(DiamondPayItem shopItem)
    {
        _originalPriceIapKey = shopItem == null ? null : shopItem.iapKey;
    }

    internal void ScaleIntervalTime(float scale)
    {
        _intervalScale = scale;
    }
}
