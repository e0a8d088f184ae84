/*
 * Keeps an in-memory purchase history list behind a lazily created single instance. Records are
 * added one at a time, and the list can be saved as a JSON list and restored from one.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class PurchaseDataManager
{
    #region fields

    private List<PurchaseHostoryItem> PurchaseHostory;
    #endregion
    #region properties
    /// <summary>
    /// Created by Current on first access. The constructor is private, so Current is the only way
    /// to create it.
    /// </summary>
    public static PurchaseDataManager _instance;
    #endregion
    #region ctor
    private PurchaseDataManager()
    {
        PurchaseHostory = new List<PurchaseHostoryItem>();
    }

    public static PurchaseDataManager Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PurchaseDataManager();
            }
            return _instance;
        }
    }
    #endregion
    #region methods

    public void RecordPurchase(PurchaseHostoryItem aPurchase)
    {
        PurchaseHostory.Add(aPurchase);
    }


    /// <summary>
    /// Returns the live list itself, so callers that change it change the stored history.
    /// </summary>
    public List<PurchaseHostoryItem> GetPurchaseHostory()
    {
        return PurchaseHostory;
    }
    #endregion

    #region interface implementation

    public void DeserializeFromJson(MTJSONObject Data)
    {
        // A null argument leaves the current history untouched. Otherwise the list is cleared and
        // refilled with one new item for each entry in Data.list.
        if (Data != null)
        {
            PurchaseHostory.Clear();
            List<MTJSONObject> aDataList = Data.list;
            foreach (MTJSONObject aData in aDataList)
            {
                PurchaseHostory.Add(new PurchaseHostoryItem());
            }
        }
    }
    public MTJSONObject SerializeToJson()
    {

        // Writes a JSON list holding each item's own JSON in history order.
        MTJSONObject result = MTJSONObject.CreateList();
        foreach (PurchaseHostoryItem aItem in PurchaseHostory)
        {
            result.Add(aItem.SerializeToJson());
        }
        return result;
    }

    public void Reset()
    {
        PurchaseHostory.Clear();
    }
    #endregion
}
