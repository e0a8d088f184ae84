/// <summary>
/// Three keys: DayIndex 0, Reward 1 and Cutscene 2.
/// </summary>
public enum KeyDailyBonusFixedEnum
{
    DayIndex,
    Reward,
    Cutscene
}
