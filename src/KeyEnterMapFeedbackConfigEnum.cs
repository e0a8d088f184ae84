/// <summary>
/// Holds one key, cutscene, numbered 0.
/// </summary>
public enum KeyEnterMapFeedbackConfigEnum
{
    cutscene
}
