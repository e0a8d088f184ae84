/// <summary>
/// Nine values numbered 0 to 8, from hvOffsetDelay to specialDelay.
/// </summary>
public enum TimeConf
{
    hvOffsetDelay,
    squareDelay,
    colorDelay,
    colorOffsetDelay,
    fishDelay,
    dyeDelay,
    dyeOffsetDelay,
    combinTriggerDelay,
    specialDelay
}
