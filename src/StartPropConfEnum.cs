/// <summary>
/// Three keys numbered 0 to 2; the matching members of StartPropType sit one higher.
/// </summary>
public enum StartPropConfEnum
{
    startStrip,
    startSquare,
    startColor
}
