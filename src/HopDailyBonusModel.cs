/*
 * Tracks when the daily bonus may next be shown and which day of the bonus sequence the player is
 * on. Check decides whether the bonus is due. It needs the player's level to have reached
 * CommonConfig.dailyBonuesEnableLevel and the stored show time to have passed. Claim pushes the
 * next show time 20 hours ahead and advances the day. Both fields are kept across sessions through
 * the JSON methods.
 */
using UnityEngine;
using QuabeRex.Utils;

public class HopDailyBonusModel
{
    public const int CYCLE_COUNT = 5;
    /// <summary>
    /// 20 hours in seconds, which is 72000.
    /// </summary>
    public const int CYCLE_TIME = 20 * 3600;

    /// <summary>
    /// -1 means not set yet. Check then fills it in from the install time.
    /// </summary>
    public int nextShowTime = -1;
    public int dayIndex = 1;

    /// <summary>
    /// Maps the running dayIndex into a 1 to 5 cycle. For example, day 7 gives ((7 - 1) % 5) + 1 =
    /// 2.
    /// </summary>
    public int dayIndexInCycle
    {
        get
        {
            return ((dayIndex - 1) % CYCLE_COUNT) + 1;
        }
    }

    public bool Check(int dayIndex)
    {
        if (nextShowTime == -1)
        {
            nextShowTime = GameManager.Instance.User.InstallTime + CommonConfig.dailyBonusTimeFirstDayMinutes * 60;
        }

        // For example, with an enable level of 10, a CurrMaxLevel of 8 gives 9 < 10 and no bonus.
        // A CurrMaxLevel of 9 passes.
        if (GameManager.Instance.User.CurrMaxLevel + 1 < CommonConfig.dailyBonuesEnableLevel)
        {
            return false;
        }

        int currTime = (int)(TimeUtil.GetUTCTimestamp());
        // A show time lying more than one interval in the future, such as after the clock moves
        // back, is pulled in to now plus one interval. That call then reports false.
        if (nextShowTime - currTime > CommonConfig.dailybonusTimeIntervalMinutes * 60)
        {
            // time error, modify nextShowTime
            nextShowTime = currTime + CommonConfig.dailybonusTimeIntervalMinutes * 60;
            return false;
        }

        if (nextShowTime <= currTime)
        {
            return true;
        }
        return false;
    }

    public void Claim()
    {
        nextShowTime = (int)TimeUtil.GetUTCTimestamp() + CYCLE_TIME;

        // Passes the new, already incremented day to the achievement check.
        dayIndex += 1;

        QuabeRex.Singleton<UnitySocial>.Instance.TryDailyBoundsIndexAchievement(dayIndex);
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        nextShowTime = curJson.GetInt("nextShowTime", -1);
        dayIndex = curJson.GetInt("dayIndex", 1);
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject result = MTJSONObject.CreateDict();

        // Both values are written as strings and read back with GetInt.
        result.Set("nextShowTime", nextShowTime.ToString());
        result.Set("dayIndex", dayIndex.ToString());

        return result;
    }

    public void Reset()
    {
        nextShowTime = -1;
        dayIndex = 1;
    }
}
