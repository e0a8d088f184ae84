/// <summary>
/// Eleven keys numbered 0 to 10, from active to areaId.
/// </summary>
public enum KeyTaskConfigEnum
{
    active,
    groupPre,
    icon,
    star,
    buildTime,
    buildFree,
    sBuildCSID,
    eBuildCSID,
    buildIcon,
    localMailWhenFinish,
    areaId
}
