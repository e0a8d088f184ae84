/*
 * Records one in-app purchase. The constructor captures the current UTC timestamp, the player's
 * level, the item id and the price in hundredths, and sets grade to 1. SerializeToJson and
 * DeserializeFromJson carry the same five fields through MTJSONObject under matching keys.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public struct PurchaseHostoryItem
{
    private int _price; //Price
    private int _time; //time of purchasing this item
    private int _level; // Level when purchasing 
    public string IAPId; //Unique id of the purchasing item

    /// <summary>
    /// Chaining to this() assigns every field first, which a struct constructor needs before it can
    /// call the property setters.
    /// </summary>
    public PurchaseHostoryItem(string IapId) : this()
    {
        time = (int) TimeUtil.GetUTCTimestamp(true);
        level = GameManager.Instance.User.LevelStatus.Level;
        IAPId = IapId;
        // The price is stored as an integer count of hundredths: 4.99 becomes 499. The cast
        // truncates rather than rounds.
        price = (int) (QuabeRex.Purchase.MTPurchaseManager.Instance.PriceDoubleOfItem(IapId) * 100.0);
        grade = 1;
    }

    public int price
    {
        get { return _price; }
        private set { _price = value; }
    }

    private double priceDouble
    {
        get { return (double) price / 100.0; }
    }

    public int time
    {
        get { return _time; }
        private set { _time = value; }
    }

    public int level
    {
        get { return _level; }
        private set { _level = value; }
    }

    public int grade;


    public void DeserializeFromJson(MTJSONObject Data)
    {
        Dictionary<string, MTJSONObject> dic = Data.dict;
        // Uses the dictionary indexer, so a missing key throws KeyNotFoundException instead of
        // leaving a default.
        price = dic["price"].i;
        time = dic["time"].i;
        level = dic["level"].i;
        IAPId = dic["IAPId"].s;
        grade = dic["grade"].i;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject retJson = MTJSONObject.CreateDict();
        retJson.Add("price", price);
        retJson.Add("time", time);
        retJson.Add("level", level);
        retJson.Add("IAPId", IAPId);
        retJson.Add("grade", grade);
        return retJson;
    }
}
