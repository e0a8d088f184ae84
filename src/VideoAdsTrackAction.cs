/// <summary>
/// The steps of a video-ad entry that are tracked, in the order a player meets them.
/// </summary>
public enum VideoAdsTrackAction
{
    ShowEntry,
    HideEntry,
    ClickEntry,
    BeginPlay,
    PlayComplete,
    PlayFailed,
    ClaimReward
}
