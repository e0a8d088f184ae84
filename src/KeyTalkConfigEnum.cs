/// <summary>
/// Five keys numbered 0 to 4, from delay to points.
/// </summary>
public enum KeyTalkConfigEnum
{
    delay,
    image,
    obj,
    actions,
    points
}
