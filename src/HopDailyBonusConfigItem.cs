using System.Collections.Generic;

/// <summary>
/// The bonus of one day: its rewards (ids of the DailyBonus config) as award items, and the
/// cutscene that plays on the map after it is claimed (empty for none).
/// </summary>
public class HopDailyBonusConfigItem
{
    public int DayIndex;
    public int Weight;
    public string CutsceneId;
    public List<string> rewardIds = new List<string>();
    public List<SystemAwardItem> awailableItems = new List<SystemAwardItem>();

    /// <summary>
    /// The reward ids joined by ',', as the bonus is tracked.
    /// </summary>
    public string GetRewardString()
    {
        return string.Join(",", rewardIds);
    }
}
