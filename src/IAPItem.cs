using System.Collections.Generic;

/// <summary>
/// One store item of the IAP config: iapKey names it in the game (DiamondPay and the language
/// keys), iapID is the store's product id, type the MTIPurchasePlatformItemType as an int and
/// defaultPrice its price in US dollars; awardItems are what a paid purchase grants.
/// </summary>
public class IAPItem
{
    public string iapKey;
    public string iapID;
    public int type;
    public float defaultPrice;
    public string icon;
    public List<SystemAwardItem> awardItems = new List<SystemAwardItem>();

    /// <summary>
    /// The total granted of that kind, 0 when the item grants none.
    /// </summary>
    public int GetAwardNum(SysteItemType awardType)
    {
        int num = 0;
        for (int i = 0; i < awardItems.Count; i++)
        {
            if (awardItems[i].type == awardType)
            {
                num += awardItems[i].num;
            }
        }
        return num;
    }
}
