using UnityEngine;

/// <summary>
/// A bird of a map animal area: it perches on a point for a while, then flies to another point
/// that takes its type; setting NextMapBirdPoint sends it there at once. Its area steps it every
/// frame, also while paused, when a bird in flight goes on but a perched one stays.
/// </summary>
public class MapBird : MonoBehaviour
{
    public float flySpeed = 3f;
    public float minPerchTime = 3f;
    public float maxPerchTime = 8f;

    private MapAnimalArea _area;
    private BirdType _birdType;
    private MapAnimalGenerateSource _source;
    private MapBirdPoint _currPoint;
    private MapBirdPoint _nextPoint;
    private float _perchTime;

    public MapAnimalGenerateSource MapAnimalGenerateSource
    {
        get { return _source; }
    }

    public MapBirdPoint NextMapBirdPoint
    {
        get { return _nextPoint; }
        set { _nextPoint = value; }
    }

    public void Init(MapAnimalArea area, BirdType birdType, MapAnimalGenerateSource source)
    {
        _area = area;
        _birdType = birdType;
        _source = source;
        _nextPoint = null;
        _currPoint = area.GetRandomMapBirdPoint(null, birdType);
        if (_currPoint != null)
        {
            transform.position = _currPoint.transform.position;
        }
        _perchTime = Random.Range(minPerchTime, maxPerchTime);
    }

    public void Step(bool pause)
    {
        if (_nextPoint == null)
        {
            if (pause)
            {
                return;
            }
            _perchTime -= Time.deltaTime;
            if (_perchTime > 0)
            {
                return;
            }
            _perchTime = Random.Range(minPerchTime, maxPerchTime);
            _nextPoint = _area.GetRandomMapBirdPoint(_currPoint, _birdType);
            if (_nextPoint == _currPoint)
            {
                _nextPoint = null;
                return;
            }
        }

        Vector3 target = _nextPoint.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, target, flySpeed * Time.deltaTime);
        if (transform.position == target)
        {
            _currPoint = _nextPoint;
            _nextPoint = null;
        }
    }
}
