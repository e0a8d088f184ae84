/*
 * Per-user state for rewarded video ads. It tracks how many showings remain in each category, when
 * each cooldown ends, and the deadline of the window in which ads are offered at all. Cooldown
 * ends are set to now plus VideoAdsConfig.coldDownTimeSecs, counts are refilled from the same
 * config, and everything is saved and loaded as one JSON object. Timestamps are whole UTC seconds
 * held in int.
 */
using System;
using QuabeRex.Utils;

public class VideoAdsModel
{
    private UserModel _user;
    /// <summary>
    /// Int32.MaxValue means the window has not been started yet; 0 means it has expired.
    /// </summary>
    public int _nextUnlockTimeGlobal = Int32.MaxValue; // 解锁时间 起始时间+unlockDaysSeconds
    
    public int remainCountTotal = -1; //全部次数
    public int remainCountTask = -1; // 6个任务最多显示总和
    public int remainCountEnergy = -1; // 老虎机体能减少最多显示次数
    public int remainCountBuildingSpeedUp = -1; // 建造甲板的前置任务显示的加速次数
    public int remainCountLevelWin = -1; // 通关界面3倍金币最多显示的次数
    
    public int nextResetTimeDoubleLevelWinCoins = -1; // 通关界面3倍金币 下次刷新时间
    public int nextResetTimeAdd5 = -1; // 过5个箭头 下次刷新时间
    /// <summary>
    /// -1 lies in the past, so a cooldown based on it has already ended.
    /// </summary>
    public int nextResetTimeTotal = -1; // 总体 下次刷新时间

    public VideoAdsModel(UserModel user)
    {
        _user = user;
    }

    public void ResetTimeTotal()
    {
        int currentTimeStamp = (int) TimeUtil.GetUTCTimestamp();
        nextResetTimeTotal = currentTimeStamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    public void ResetTimeAdd5()
    {
        int currentTimeStamp = (int) TimeUtil.GetUTCTimestamp();
        nextResetTimeAdd5= currentTimeStamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    public void ResetTimeDoubleLevelWinCoins()
    {
        int currentTimeStamp = (int) TimeUtil.GetUTCTimestamp();
        nextResetTimeDoubleLevelWinCoins = currentTimeStamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    /// <summary>
    /// Returns whether ads may still be offered. Take a 604800-second window with a deadline of
    /// 1000000. A time before 395200 (clock set back) re-anchors the deadline to now + 604800 and
    /// returns true. A time after 1000000 sets the deadline to 0 and returns false, and from then
    /// on every call returns false, because 0 is never re-initialised.
    /// </summary>
    public bool CheckUnlockLimit()//检查显示
    {
        InitUnlockLimit();
        int current = (int)TimeUtil.GetUTCTimestamp();
        if (current < _nextUnlockTimeGlobal - VideoAdsConfig.Current.unlockDaysSeconds)
        {
            _nextUnlockTimeGlobal = current + VideoAdsConfig.Current.unlockDaysSeconds;
            return true;
        }
        if (current > _nextUnlockTimeGlobal)
        {
            _nextUnlockTimeGlobal = 0;
            return false;
        }
        return true;
    }
    
    public void InitUnlockLimit()
    {
        //初始化视频广告系统的时间，以后用这个时间判断超过了系统规定的解锁时间则不解锁，小于则解锁
        if (_nextUnlockTimeGlobal == Int32.MaxValue)
        {
            _nextUnlockTimeGlobal = (int)TimeUtil.GetUTCTimestamp() + VideoAdsConfig.Current.unlockDaysSeconds;
        }
    }

    public void Reset()
    {
        ResetRemainCounts();
        nextResetTimeDoubleLevelWinCoins = -1;
        nextResetTimeAdd5 = -1;
        nextResetTimeTotal = -1;
    }

    public void ResetRemainCounts()
    {
        remainCountTotal = VideoAdsConfig.Current.totalShowCountMax;
        // For example, with unlockLevel1 at 114, a user whose CurrMaxLevel is 113 and who has not
        // paid gets totalShowCountMax1.
        if (_user.CurrMaxLevel + 1 >= VideoAdsConfig.Current.unlockLevel1 && !_user.adsPaid1)
        {
            remainCountTotal = VideoAdsConfig.Current.totalShowCountMax1;
        }
        remainCountTask = VideoAdsConfig.Current.taskShowCountMax;
        remainCountEnergy = VideoAdsConfig.Current.energyShowCountMax;
        remainCountLevelWin = VideoAdsConfig.Current.levelWinShowCountMax;
        remainCountBuildingSpeedUp = VideoAdsConfig.Current.buildingSpeedUpCountMax;
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        if (curJson == null)
        {
            return;
        }
        
        remainCountTotal = curJson.GetInt("remainCountTotal", remainCountTotal);
        remainCountTask = curJson.GetInt("remainCountTask", remainCountTask);
        remainCountBuildingSpeedUp = curJson.GetInt("remainCountBuildingSpeedUp", remainCountBuildingSpeedUp);
        remainCountLevelWin = curJson.GetInt("remainCountLevelWin", remainCountLevelWin);
        remainCountEnergy = curJson.GetInt("remainCountEnergy", remainCountEnergy);
            
        nextResetTimeDoubleLevelWinCoins = curJson.GetInt("nextResetTimeDoubleLevelWinCoins", nextResetTimeDoubleLevelWinCoins);
        nextResetTimeAdd5 = curJson.GetInt("nextResetTimeAdd5", nextResetTimeAdd5);
        nextResetTimeTotal = curJson.GetInt("nextResetTimeTotal", nextResetTimeTotal);
        // An absent key loads 0 rather than keeping the current value, and CheckUnlockLimit treats
        // 0 as an expired window.
        _nextUnlockTimeGlobal = curJson.GetInt("nextUnlockTimeGlobal", 0);
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject curJson = MTJSONObject.CreateDict();
        curJson.Set("remainCountTotal", remainCountTotal);
        curJson.Set("remainCountTask", remainCountTask);
        curJson.Set("remainCountEnergy", remainCountEnergy);
        curJson.Set("remainCountBuildingSpeedUp", remainCountBuildingSpeedUp);
        curJson.Set("remainCountLevelWin", remainCountLevelWin);
        
        curJson.Set("nextResetTimeDoubleLevelWinCoins", nextResetTimeDoubleLevelWinCoins);
        curJson.Set("nextResetTimeAdd5", nextResetTimeAdd5);
        curJson.Set("nextResetTimeTotal", nextResetTimeTotal);
        curJson.Set("nextUnlockTimeGlobal", _nextUnlockTimeGlobal);
        return curJson;
    }
}
