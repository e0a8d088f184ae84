/// <summary>
/// Four values with None at 0, so an unset field reads None.
/// </summary>
public enum FacebookConnectAwardStatus
{
    None,
    Check,
    Succ,
    Failed
}
