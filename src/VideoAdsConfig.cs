/*
 * Lazily created singleton holding the limits and rewards for rewarded video ads. Fields start
 * with built-in defaults, and Init replaces each one from the first entry of the first video-ads
 * config file by reading that key's Value field. If that file has no dict, the defaults stay. The
 * second-based properties turn the day and hour settings into seconds for the models that compute
 * reset and unlock times.
 */
using QuabeRex.Utils;
using UnityEngine;

public class VideoAdsConfig
{
    private static VideoAdsConfig _instance;
    public static VideoAdsConfig Current  
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VideoAdsConfig();
            }
            return _instance;
        }
    }

    public int unlockDaysSeconds
    {
        get
        {
            // For example, 7 days gives 7 * 86400 = 604800 seconds.
            return unlockDays * 24 * 60 * 60;
        }
    }

    public int coldDownTimeSecs
    {
        get
        {
            // Fractional results are truncated: 20 hours gives 72000, and 0.5005 hours gives 1801.
            return (int)(coldDownTimeHours * 60 * 60);
        }
    }

    public int unlockDays = 7;
    public int unlockLevel = 50;
    public int unlockLevel1 = 114;
    public float coldDownTimeHours = 20;
    public int totalShowCountMax = 10;
    public int totalShowCountMax1 = 10;
    public int taskShowCountMax = 3;
    public int taskCoinsReward = 50;
    public int energyShowCountMax = 3;
    public int levelWinShowCountMax = 1;
    public int buildingSpeedUpCountMax = 4;
    public float buildingSpeedUpHours = 1;
    public float levelWinCoinsTimes = 2;
    public bool addFiveAdsOpen = true;
    public bool levelWinAdsOpen = true;
    
    public int buildingSpeedUpSecs
    {
        get
        {
            // Same conversion as coldDownTimeSecs; 1 hour gives 3600, and fractions of a second
            // are truncated.
            return (int)(buildingSpeedUpHours * 60 * 60);
        }
    }

    public void Init()
    {
        var dict = GameConfig.Instance.GetConfig(VideoAdsEnums.fileNames[0], true).dict;

        if (dict != null)
        {
            // Having more than one entry only logs an error; the first entry the enumerator
            // returns is still used.
            if (dict.Count != 1)
            {
                MTDebug.LogError("VideoAdsConfig::Init: Config should has only one object.");
            }

            var enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            var cur = enumerator.Current;
            var curDict = cur.Value.dict;
            unlockDays = curDict["unlockDays"].GetInt("Value");
            unlockLevel = curDict["unlockLevel"].GetInt("Value");
            unlockLevel1 = curDict["unlockLevel1"].GetInt("Value");
            coldDownTimeHours = curDict["coldDownTimeHours"].GetFloat("Value");
            totalShowCountMax = curDict["totalShowCountMax"].GetInt("Value");
            totalShowCountMax1 = curDict["totalShowCountMax1"].GetInt("Value");
            taskShowCountMax = curDict["taskShowCountMax"].GetInt("Value");
            taskCoinsReward = curDict["taskCoinsReward"].GetInt("Value");
            energyShowCountMax = curDict["energyShowCountMax"].GetInt("Value");
            levelWinShowCountMax = curDict["levelWinShowCountMax"].GetInt("Value");
            buildingSpeedUpCountMax = curDict["buildingSpeedUpCountMax"].GetInt("Value");
            buildingSpeedUpHours = curDict["buildingSpeedUpHours"].GetFloat("Value");
            levelWinCoinsTimes = curDict["levelWinCoinsTimes"].GetFloat("Value");
            addFiveAdsOpen = curDict["addFiveAdsOpen"].GetBool("Value");
            levelWinAdsOpen = curDict["levelWinAdsOpen"].GetBool("Value");
        }
    }
}
