/// <summary>
/// Four keys: DayIndex 0, Reward 1, Weight 2 and Cutscene 3.
/// </summary>
public enum KeyDailyBonusCycleEnum
{
    DayIndex,
    Reward,
    Weight,
    Cutscene
}
