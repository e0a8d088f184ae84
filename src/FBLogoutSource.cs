/// <summary>
/// Holds a single value, SettingBox, which is 0 and so the default.
/// </summary>
public enum FBLogoutSource
{
    SettingBox
}
