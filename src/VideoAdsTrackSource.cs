/// <summary>
/// The place a video ad is offered from.
/// </summary>
public enum VideoAdsTrackSource
{
    EnergyBox,
    AddFive,
    LevelWin,
    Task,
    TaskReward,
    BuildingSpeedUp
}
