/// <summary>
/// Two keys, Reward as 0 and Cutscene as 1.
/// </summary>
public enum KeyLevelEndBonusEnum
{
    Reward,
    Cutscene
}
