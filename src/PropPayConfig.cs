/*
 * Loads the PropPay config into a list of priced item bundles, each with an id, a type, an amount
 * and a price. The PropPayConfig singleton must run Init before lookups. GetPropPayItem then
 * searches the list for an id and type pair.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using QuabeRex.Utils;

[Serializable]
public class PropPayItem
{
    public int id;
    public int type;
    public int num;
    public int price;

    public override string ToString()
    {
        return string.Format("[PropPayItem] id = {0}, type = {1}, num = {2}, price = {3}", id, type, num, price);
    }
}

/// <summary>
/// Reached only through Current, since the constructor is private.
/// </summary>
public class PropPayConfig
{
    private static PropPayConfig _instance;
    public List<PropPayItem> items;


    private PropPayConfig()
    {

    }

    public static PropPayConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PropPayConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Linear search that returns the first item whose id and type both match. It returns null when
    /// nothing matches or before Init has filled items.
    /// </summary>
    public PropPayItem GetPropPayItem(int id, int type)
    {
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.id == id && item.type == type)
                {
                    return item;
                }
            }
        }

        return null;
    }

    public void Init()
    {
        string fileName = ConfEnumsFileEnum.PropPay.ToString();
        Dictionary<string, MTJSONObject> _config = QuabeRex.Singleton<GameConfig >.Instance.GetConfig(fileName, true).dict;


        if (_config != null)
        {//the object of config
            if (_config.Count != 1)
            {
                // Only logged; the first top-level object is still used.
                MTDebug.LogError("PropPayConfig::Init: Config should has only one object.");
            }
            var enumerator = _config.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> objDict = enumerator.Current.Value.dict;
            if(objDict.Count > 0)
            {
                // Replaced on each successful Init, so reloading does not append duplicates. If
                // the config has no entries, any earlier list is left in place.
                items = new List<PropPayItem>(objDict.Count);

                enumerator = objDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> arrDict = enumerator.Current.Value.dict;

                    var item = new PropPayItem();
                    // Every entry must have "id", "type", "num" and "price"; a missing key makes
                    // the Dictionary indexer throw and stops the load.
                    item.id = arrDict["id"].i;
                    item.type = arrDict["type"].i;
                    item.num = arrDict["num"].i;
                    item.price = arrDict["price"].i;


                    items.Add(item);
                }
            }
            else
            {
                MTDebug.LogError("PropPayConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("PropPayConfig::Init: Config is null.");
        }
    }



    





}
