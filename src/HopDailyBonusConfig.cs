/*
 * Loads the daily bonus tables and answers which bonus belongs to a given day. Init reads the
 * reward definitions first, then builds the fixed-day and cycle item lists by resolving each
 * item's reward ids against those definitions. GetAwardAtDay checks the fixed list, then falls
 * back to a weighted pick among the cycle items for the day's place in the cycle, caching one pick
 * in _pickedDay and _picked. Init clears that cache, so it must run before lookups and again after
 * a config reload.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The daily bonus configs. DailyBonus defines the rewards (Type, SubType, Count); DailyBonusFixed
/// gives the bonus of a given day (DayIndex); any other day takes a bonus of DailyBonusCycle for
/// its day in the cycle, picked by Weight among those of that day. The pick is kept for the day,
/// so the bonus shown and the one claimed are the same.
/// </summary>
public class HopDailyBonusConfig
{
    private static HopDailyBonusConfig _instance;
    private List<HopDailyBonusConfigItem> _fixedItems = new List<HopDailyBonusConfigItem>();
    private List<HopDailyBonusConfigItem> _cycleItems = new List<HopDailyBonusConfigItem>();
    /// <summary>
    /// -1 marks that no pick is cached; only one day's pick is held at a time.
    /// </summary>
    private int _pickedDay = -1;
    private HopDailyBonusConfigItem _picked;

    private HopDailyBonusConfig()
    {
    }

    public static HopDailyBonusConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HopDailyBonusConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rewards = ReadConfig("DailyBonus");
        _fixedItems = ReadItems(DailyBonusEnumsFileEnum.DailyBonusFixed.ToString(), rewards);
        _cycleItems = ReadItems(DailyBonusEnumsFileEnum.DailyBonusCycle.ToString(), rewards);
        // Clearing the cache makes the next lookup pick from the freshly read lists rather than
        // return an item from the old ones.
        _pickedDay = -1;
        _picked = null;
    }

    /// <summary>
    /// The bonus of the day (1 for the first); null when no bonus is configured for it.
    /// </summary>
    public HopDailyBonusConfigItem GetAwardAtDay(int dayIndex)
    {
        // A fixed-day item wins outright and leaves the cached cycle pick untouched.
        HopDailyBonusConfigItem item = _fixedItems.Find(delegate(HopDailyBonusConfigItem fixedItem) { return fixedItem.DayIndex == dayIndex; });
        if (item != null)
        {
            return item;
        }
        // Only the last day asked is cached, so alternating between two cycle days re-rolls the
        // pick each time.
        if (_pickedDay != dayIndex)
        {
            // Maps the 1-based day onto the cycle: with a cycle count of 7, day 9 gives (8 % 7) +
            // 1 = 2.
            int dayInCycle = (dayIndex - 1) % HopDailyBonusModel.CYCLE_COUNT + 1;
            List<HopDailyBonusConfigItem> candidates = _cycleItems.FindAll(delegate(HopDailyBonusConfigItem cycleItem) { return cycleItem.DayIndex == dayInCycle; });
            int[] weights = candidates.ConvertAll(delegate(HopDailyBonusConfigItem cycleItem) { return cycleItem.Weight; }).ToArray();
            int index = MathUtil.RandomByWeight(weights);
            // A negative index leaves the day with no bonus, and that null is cached too.
            _picked = index < 0 ? null : candidates[index];
            _pickedDay = dayIndex;
        }
        return _picked;
    }

    private Dictionary<string, MTJSONObject> ReadConfig(string fileName)
    {
        MTJSONObject config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(fileName, true);
        if (config == null || config.dict == null || config.dict.Count == 0)
        {
            MTDebug.LogError("HopDailyBonusConfig::Init: Config " + fileName + " is null.");
            return new Dictionary<string, MTJSONObject>();
        }
        // More than one top-level object is logged but not rejected; whichever entry the
        // enumerator yields first is used.
        if (config.dict.Count != 1)
        {
            MTDebug.LogError("HopDailyBonusConfig::Init: Config " + fileName + " should has only one object.");
        }
        var enumerator = config.dict.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current.Value.dict;
    }

    private List<HopDailyBonusConfigItem> ReadItems(string fileName, Dictionary<string, MTJSONObject> rewards)
    {
        List<HopDailyBonusConfigItem> items = new List<HopDailyBonusConfigItem>();
        // The fixed and cycle files are read with the same key names; a missing day, weight or
        // cutscene defaults to 0, 0 or empty.
        foreach (MTJSONObject json in ReadConfig(fileName).Values)
        {
            HopDailyBonusConfigItem item = new HopDailyBonusConfigItem();
            item.DayIndex = json.GetInt(KeyDailyBonusCycleEnum.DayIndex.ToString(), 0);
            item.Weight = json.GetInt(KeyDailyBonusCycleEnum.Weight.ToString(), 0);
            item.CutsceneId = json.GetString(KeyDailyBonusCycleEnum.Cutscene.ToString(), string.Empty);
            MTJSONObject rewardIds = json.Get(KeyDailyBonusCycleEnum.Reward.ToString());
            for (int i = 0; rewardIds != null && i < rewardIds.count; i++)
            {
                string rewardId = rewardIds[i].s;
                MTJSONObject reward;
                // An unknown reward id is logged and dropped, so rewardIds and awailableItems stay
                // parallel, with one entry each per known reward.
                if (!rewards.TryGetValue(rewardId, out reward))
                {
                    MTDebug.LogError("HopDailyBonusConfig::Init: unknown reward " + rewardId + " in " + fileName);
                    continue;
                }
                item.rewardIds.Add(rewardId);
                SysteItemType type = (SysteItemType)reward.GetInt(KeyDailyBonusEnum.Type.ToString(), 0);
                // The subtype text, "0" when absent, is turned into the typed subtype for that
                // item type.
                object subType = UserModel.GetSystemItemSubtype(type, reward.GetString(KeyDailyBonusEnum.SubType.ToString(), "0"));
                item.awailableItems.Add(new SystemAwardItem(type, subType, reward.GetInt(KeyDailyBonusEnum.Count.ToString(), 0)) { trackSource = TrackGotSource.DailyBonus });
            }
            items.Add(item);
        }
        return items;
    }
}
