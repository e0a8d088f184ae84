/// <summary>
/// Five values numbered 0 to 4, from FeedbackLimit to EnterMapFeedbackConfig.
/// </summary>
public enum FeedbackEnumsFileEnum
{
    FeedbackLimit,
    CutsceneFinishFeedbackConfig,
    LevelWinFeedbackConfig,
    LevelFailedFeedbackConfig,
    EnterMapFeedbackConfig
}
