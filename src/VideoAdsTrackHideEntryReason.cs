/// <summary>
/// Why a video-ad entry is hidden, in the order AdsButton checks them; None means it is shown.
/// </summary>
public enum VideoAdsTrackHideEntryReason
{
    None,
    AdsNotOpen,
    IsLowMemoryDevice,
    NetworkNotReachable,
    NotReady,
    LevelNotEnough,
    Closed,
    HasPaid,
    InstallDayLimit,
    GlobalCountEnough,
    CountEnough,
    Countdown,
    AllTaskComplete,
    TaskAnimationBlock,
    AddFiveNotFirstTime
}
