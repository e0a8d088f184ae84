/// <summary>
/// Two values, ShowEntry as 0 and ShareSucc as 1.
/// </summary>
public enum ShareAction
{
    ShowEntry,
    ShareSucc
}
