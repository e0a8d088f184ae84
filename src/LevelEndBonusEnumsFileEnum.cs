/// <summary>
/// Two values, LevelEndBonus as 0 and BirdsWeights as 1.
/// </summary>
public enum LevelEndBonusEnumsFileEnum
{
    LevelEndBonus,
    BirdsWeights
}
