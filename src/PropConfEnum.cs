/// <summary>
/// Three keys numbered 0 to 2; the matching Spoon, Cross and ColorBomb in PropsType sit one higher.
/// </summary>
public enum PropConfEnum
{
    spoon,
    cross,
    color
}
