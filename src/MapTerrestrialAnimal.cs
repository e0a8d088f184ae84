using UnityEngine;
using Spine.Unity;

/// <summary>
/// A ground animal of a map animal area walking its path's points (local positions) in a loop; on
/// a point marked canIdel it stays and walks no further. Its area steps it while not paused;
/// pausing also freezes its Spine animations.
/// </summary>
public class MapTerrestrialAnimal : MonoBehaviour
{
    public MapTerrestrialPath path;
    public float walkSpeed = 0.5f;

    private int _pointIndex;

    public void PauseOrResume(bool pause)
    {
        foreach (SkeletonAnimation anim in GetComponentsInChildren<SkeletonAnimation>(true))
        {
            anim.timeScale = pause ? 0f : 1f;
        }
    }

    public void Step()
    {
        if (path == null || path.points == null || path.points.Length == 0)
        {
            return;
        }
        MapTerrestrialPoint point = path.points[_pointIndex];
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, point.pos, walkSpeed * Time.deltaTime);
        if (transform.localPosition == point.pos && !point.canIdel)
        {
            _pointIndex = (_pointIndex + 1) % path.points.Length;
        }
    }
}
