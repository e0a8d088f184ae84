/// <summary>
/// Nine keys numbered 0 to 8, from id to areaId.
/// </summary>
public enum KeySkinConfigEnum
{
    id,
    index,
    unlockByVisit,
    initFree,
    coin,
    objs,
    icon,
    cutscene,
    areaId
}
