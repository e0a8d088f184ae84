/// <summary>
/// Five values numbered 0 to 4, from LevelRequirePreview to LevelStartPreview.
/// </summary>
public enum RequireType
{
    LevelRequirePreview,
    LevelTopBar,
    LevelFailed,
    LevelAddFive,
    LevelStartPreview
}
