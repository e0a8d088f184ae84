/// <summary>
/// Two keys, LevelId as 0 and ProgressIconId as 1.
/// </summary>
public enum KeyLevelSupplyEnum
{
    LevelId,
    ProgressIconId
}
