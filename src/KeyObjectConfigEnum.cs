/// <summary>
/// Nine keys numbered 0 to 8, from active to skinAnim.
/// </summary>
public enum KeyObjectConfigEnum
{
    active,
    show,
    hide,
    areaId,
    skinId,
    clickAnim,
    clickPoint,
    clickSound,
    skinAnim
}
