/// <summary>
/// Holds one key, cutscene, numbered 0 and so the default.
/// </summary>
public enum KeyCutsceneFinishFeedbackConfigEnum
{
    cutscene
}
