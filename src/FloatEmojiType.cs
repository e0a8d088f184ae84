/// <summary>
/// Four values, Happy 0 through Surprise 3; Happy is the default.
/// </summary>
public enum FloatEmojiType
{
    Happy,
    Angry,
    Sleeping,
    Surprise
}
