/*
 * Records one in-app purchase: when it happened, the player's level, the item's default price and
 * its id and key. It is filled from an IAPItem or from saved JSON, and the values are read-only
 * afterwards.
 */
using QuabeRex.Utils;
using UnityEngine;

public class PurchaseRecord
{
    #region fields

    private long _time;
    private int _level;
    private int _price;
    private string _iapId;
    private string _iapKey;

    #endregion

    #region properties

    public long Time
    {
        get
        {
            return _time;
        }
    }

    public int Level
    {
        get
        {
            return _level;
        }
    }

    public int Price
    {
        get
        {
            return _price;
        }
    }

    public string IapId
    {
        get
        {
            return _iapId;
        }
    }

    public string IapKey
    {
        get
        {
            return _iapKey;
        }
    }

    #endregion

    #region event
    /// <summary>
    /// A static name for the purchase record update event. Nothing in this class raises it.
    /// </summary>
    public static string PurchaseRecordUpdateEvent = "PurchaseRecordUpdate";

    #endregion

	#region ctor

    /// <summary>
    /// Leaves every field at its default. It is meant to be followed by DeserializeFromJson.
    /// </summary>
    public PurchaseRecord()
    {

    }

	public PurchaseRecord(IAPItem item, int level)
    {
        // The time is taken when the record is built, as a UTC timestamp stored in a long.
        this._time = TimeUtil.GetUTCTimestamp(true);
        this._level = level;
        this._iapKey = item.iapKey;
        this._iapId = item.iapID;
        // The price is stored as an int, so any fractional part of defaultPrice is cast away.
        this._price = (int)item.defaultPrice;
    }
    #endregion

    #region interface implementation
    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // All five keys are read directly with no defaults, using the same names SerializeToJson
        // writes.
        this._time = curJson["time"].l;
        this._level = curJson["level"].i;
        this._price = curJson["price"].i;
        this._iapId = curJson["iapId"].s;
        this._iapKey = curJson["iapKey"].s;
    }

    public MTJSONObject SerializeToJson()
    {
        var result = MTJSONObject.CreateDict();
        result.Set("time", this._time);
        result.Set("level", this._level);
        result.Set("price", this._price);
        result.Set("iapId", this._iapId);
        result.Set("iapKey", this._iapKey);

        return result;
    }
    #endregion
}
