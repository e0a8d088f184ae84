/// <summary>
/// The video-ad config files; each entry's keys are named by KeyVideoAdsConfigEnum.
/// </summary>
public static class VideoAdsEnums
{
    public static readonly string[] fileNames = { "VideoAdsConfig" };
}
