/// <summary>
/// Holds one key, stringKeys, numbered 0.
/// </summary>
public enum KeyFeedbackLimitEnum
{
    stringKeys
}
