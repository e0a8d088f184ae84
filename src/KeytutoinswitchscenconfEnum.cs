/// <summary>
/// Three keys: actLv 0, img 1 and title 2.
/// </summary>
public enum KeytutoinswitchscenconfEnum
{
    actLv,
    img,
    title
}
