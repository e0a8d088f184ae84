/// <summary>
/// Seven lowercase keys numbered 0 to 6, from obj to cutscene.
/// </summary>
public enum KeyClickFeedbackConfigEnum
{
    obj,
    mutex,
    actions,
    clickCount,
    active,
    unactive,
    cutscene
}
