/// <summary>
/// Two values, DailyBonusFixed as 0 and DailyBonusCycle as 1.
/// </summary>
public enum DailyBonusEnumsFileEnum
{
    DailyBonusFixed,
    DailyBonusCycle
}
