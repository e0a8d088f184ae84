/// <summary>
/// Four keys: Type 0, SubType 1, Count 2 and IconName 3.
/// </summary>
public enum KeyDailyBonusEnum
{
    Type,
    SubType,
    Count,
    IconName
}
