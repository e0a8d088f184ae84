using UnityEngine;

/// <summary>
/// What LevelTopBar is told the moment a collected item sets off for the targets: the world
/// position it flies from.
/// </summary>
public class TargetModelInstantChangeInfo
{
    public Vector2 flySource;

    public TargetModelInstantChangeInfo(Vector2 flySource)
    {
        this.flySource = flySource;
    }
}
