/// <summary>
/// Stage of the level reward screen; the Bonus stages are those of a bonus level. ScreenIn is the
/// default.
/// </summary>
public enum UIRewardState
{
    ScreenIn,
    ScreenStill,
    ScreenOut,
    ScreenInBonus,
    ScreenStillBonus,
    ScreenOutBonus
}
