/// <summary>
/// Six keys numbered 0 to 5, from IapId to awards.
/// </summary>
public enum KeyIAPEnum
{
    IapId,
    type,
    value,
    icon,
    desKey,
    awards
}
