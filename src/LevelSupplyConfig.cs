/*
 * Loads the LevelSupply config into a map from level id to that level's supply settings, which
 * here are only a progress icon id. LevelSupplyConfig is a lazily created shared instance. Init
 * must be called before items is read.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;


public class LevelSupplyConfig
{
    private static LevelSupplyConfig _instance;
    public Dictionary<int, LevelSupplyConfItem> items;


    public LevelSupplyConfig()
    {
        items = new Dictionary<int, LevelSupplyConfItem>();
    }

    public static LevelSupplyConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSupplyConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        string fileName = ConfEnumsFileEnum.LevelSupply.ToString();
        // The second argument to GetConfig is passed as true; its meaning lies in GameConfig.
        Dictionary<string, MTJSONObject> _config = QuabeRex.Singleton<GameConfig >.Instance.GetConfig(fileName, true).dict;


        if (_config != null)
        {//the object of config
            // Only logged: loading continues with whichever top-level object the enumerator yields
            // first.
            if (_config.Count != 1)
            {
                MTDebug.LogError("LevelSupplyConfig::Init: Config should has only one object.");
            }
            var enumerator = _config.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> objDict = enumerator.Current.Value.dict;
            if(objDict.Count > 0)
            {

                enumerator = objDict.GetEnumerator();
                // Entries without a "LevelId" key are skipped silently. A repeated LevelId, or
                // calling Init twice on the same instance, makes items.Add throw.
                while (enumerator.MoveNext())
                {
                    int levelId;
                    LevelSupplyConfItem levelSupplyConfItem;
                    MTJSONObject curJson = enumerator.Current.Value;
                    if(curJson.dict.ContainsKey("LevelId"))
                    {
                        levelId = curJson["LevelId"].i;
                        levelSupplyConfItem = new LevelSupplyConfItem(curJson); 
                        items.Add(levelId, levelSupplyConfItem);
                    }
                }
            }
            else
            {
                MTDebug.LogError("LevelSupplyConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("LevelSupplyConfig::Init: Config is null.");
        }
    }

}


public class LevelSupplyConfItem
{
    public int progressIconId;
    public LevelSupplyConfItem(MTJSONObject v)
    {
        // Passes 1 as the fallback when "ProgressIconId" is absent.
        progressIconId = v.GetInt("ProgressIconId", 1);
    }
}
