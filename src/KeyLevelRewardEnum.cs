/// <summary>
/// Four keys, Value1 through Value4, numbered 0 to 3, each one below its suffix.
/// </summary>
public enum KeyLevelRewardEnum
{
    Value1,
    Value2,
    Value3,
    Value4
}
