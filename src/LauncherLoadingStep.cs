/// <summary>
/// Four steps numbered 0 to 3, from DownloadResouce to PlayAnimation.
/// </summary>
public enum LauncherLoadingStep
{
    DownloadResouce,
    GameManagerLaunch,
    LoadMapScene,
    PlayAnimation
}
