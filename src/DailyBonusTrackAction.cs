/// <summary>
/// Three values numbered 0 to 2, from ShowBox to HideBox.
/// </summary>
public enum DailyBonusTrackAction
{
    ShowBox,
    ClaimReward,
    HideBox
}
