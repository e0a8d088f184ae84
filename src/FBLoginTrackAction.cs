/// <summary>
/// Three values numbered 0 to 2, from ShowEntry to BeginLogin.
/// </summary>
public enum FBLoginTrackAction
{
    ShowEntry,
    ClickEntry,
    BeginLogin
}
