using UnityEngine;

/// <summary>
/// A butterfly of a map animal area: it flutters from one butterfly point to another, stepped by
/// its area every frame the area is not paused.
/// </summary>
public class MapButterfly : MonoBehaviour
{
    public float flySpeed = 1f;

    private MapAnimalArea _area;
    private MapButterflyPoint _nextPoint;

    public void Init(MapAnimalArea area)
    {
        _area = area;
        MapButterflyPoint point = area.GetRandomMapButterflyPoint(null);
        if (point != null)
        {
            transform.position = point.transform.position;
        }
        _nextPoint = area.GetRandomMapButterflyPoint(point);
    }

    public void Step()
    {
        if (_nextPoint == null)
        {
            return;
        }
        Vector3 target = _nextPoint.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, target, flySpeed * Time.deltaTime);
        if (transform.position == target)
        {
            _nextPoint = _area.GetRandomMapButterflyPoint(_nextPoint);
        }
    }
}
