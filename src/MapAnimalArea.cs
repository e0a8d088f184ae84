/*
 * Spawns and drives the ambient animals of one map area. Awake indexes the bird points under
 * birdsHolder by the bird types each accepts, and collects butterfly points and ground animals.
 * Start spawns the configured numbers of birds and butterflies, and LateUpdate steps them while
 * the map scene is active. Birds and butterflies ask this area for a random next point other than
 * their current one. Pausing hides birds and butterflies and forwards the flag to ground animals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapAnimalArea : MonoBehaviour
{
    public string areaId;
    public MapBirdPoint southPoint;
    /// <summary>
    /// Birds spawned at Start cycle through these types in order.
    /// </summary>
    public static List<BirdType> defaultBirdTypes = new List<BirdType>()
    {        
        BirdType.GraySparrow,
        BirdType.BlueSparrow,
        BirdType.YellowSparrow
    };
    public Transform birdsHolder;
    public int birdCount;
    public Transform butterflysHolder;
    public int butterflyCount;
    public GameObject terrestrialAnimalsHolder;

    private bool _pause;
    /// <summary>
    /// A point listed for several bird types appears in each of those lists.
    /// </summary>
    private Dictionary<BirdType, List<MapBirdPoint>> _mapBirdPoints = new Dictionary<BirdType, List<MapBirdPoint>>();
    private MapButterflyPoint[] _mapButterflyPoints;
    private MapTerrestrialAnimal[] _mapTerrestrialAnimals;
    private List<MapBird> _mapBirds = new List<MapBird>();
    private List<MapButterfly> _mapButterflys = new List<MapButterfly>();

    private void Awake()
    {
        if (birdsHolder != null)
        {
            MapBirdPoint[] mapBirdPoints = birdsHolder.GetComponentsInChildren<MapBirdPoint>();
            foreach (MapBirdPoint mapBirdPoint in mapBirdPoints)
            {                
                foreach (BirdType birdType in mapBirdPoint.targetBirdTypes)
                {
                    if (!_mapBirdPoints.ContainsKey(birdType))
                    {
                        _mapBirdPoints.Add(birdType, new List<MapBirdPoint>());
                    }
                    _mapBirdPoints[birdType].Add(mapBirdPoint);
                }
            }            
        }

        if (butterflysHolder != null)
        {            
            _mapButterflyPoints = butterflysHolder.GetComponentsInChildren<MapButterflyPoint>();
        }

        if (terrestrialAnimalsHolder != null)
        {
            _mapTerrestrialAnimals = terrestrialAnimalsHolder.GetComponentsInChildren<MapTerrestrialAnimal>();
        }
    }

    private void Start()
    {
        {
            // Starts at a random type and wraps. Example: three types, index 2 and birdCount 4
            // give Yellow, Gray, Blue, Yellow.
            int index = UnityEngine.Random.Range(0, defaultBirdTypes.Count);
            for (int i = 0; i < birdCount; ++i)
            {
                AddMapBird(defaultBirdTypes[(index++) % defaultBirdTypes.Count], MapAnimalGenerateSource.Default);
            }
        }

        {
            for (int i = 0; i < butterflyCount; ++i)
            {
                AddMapButterfly();
            }
        }
    }

    /// <summary>
    /// Logs and returns null when no point accepts the type. A bird created while paused starts
    /// inactive.
    /// </summary>
    public MapBird AddMapBird(BirdType birdType, MapAnimalGenerateSource source)
    {
        if (!_mapBirdPoints.ContainsKey(birdType))
        {
            MTDebug.LogError("[MapAnimalArea]AddMapBird" + ":" + "birdType = " + birdType + ", " + "name = " + this.gameObject.name);
            return null;
        }

        MapBird mapBird = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/HopEnv/Default/MapBird_{0}.prefab", birdType), true, true).GetComponent<MapBird>();        
        QuabeRex.Utils.TransformUtil.AddChild(birdsHolder, mapBird.transform, false);        
        mapBird.Init(this, birdType, source);
        _mapBirds.Add(mapBird);
        mapBird.gameObject.SetActive(!_pause);
        return mapBird;
    }

    public void RemoveMapBird(MapAnimalGenerateSource source)
    {
        // Iterates backwards because removal shortens the list.
        for (int i = _mapBirds.Count - 1; i > -1; --i)
        {
            if (_mapBirds[i].MapAnimalGenerateSource == source)
            {
                RemoveMapBird(_mapBirds[i]);
            }
        }
    }

    public void RemoveMapBird(MapBird bird)
    {
        if (_mapBirds.Remove(bird))
        {
            GameObject.Destroy(bird.gameObject);
        }
    }

    private void AddMapButterfly()
    {
        // Caps butterflies at one per point. With no points found (null array) this cap does not
        // apply.
        if (_mapButterflyPoints != null && _mapButterflyPoints.Length == _mapButterflys.Count)
        {
            MTDebug.LogError("[MapAnimalArea]AddMapButterfly" + ": " + "_mapButterflyPoints = " + _mapButterflyPoints + ", " + "_mapButterflyPoints.Length = " + _mapButterflyPoints.Length + ", " + "name = " + this.gameObject.name);
            return;
        }

        MapButterfly mapButterfly = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/MapButterfly.prefab", true, true).GetComponent<MapButterfly>();
        QuabeRex.Utils.TransformUtil.AddChild(butterflysHolder, mapButterfly.transform, false);
        mapButterfly.Init(this);
        _mapButterflys.Add(mapButterfly);
        mapButterfly.gameObject.SetActive(!_pause);
    }

    public void BirdsFlyToSouth(MapAnimalGenerateSource source)
    {        
        foreach (MapBird mapBird in _mapBirds)
        {
            if (mapBird.MapAnimalGenerateSource == source)
            {
                // Birds of the given source are sent to southPoint as their next point.
                mapBird.NextMapBirdPoint = southPoint;
            }
        }       
    }

    /// <summary>
    /// Scans from a random index to the end, then wraps from 0, skipping ignore and southPoint; if
    /// none qualifies it returns ignore. Example: points [A,B,C], start 2, C ignored: wraps and
    /// returns A. A type with no points throws KeyNotFoundException.
    /// </summary>
    public MapBirdPoint GetRandomMapBirdPoint(MapBirdPoint ignore, BirdType birdType)
    {
        int start = UnityEngine.Random.Range(0, _mapBirdPoints[birdType].Count);

        for (int i = start; i < _mapBirdPoints[birdType].Count; ++i)
        {
            if (_mapBirdPoints[birdType][i] != ignore && _mapBirdPoints[birdType][i] != southPoint)
            {
                return _mapBirdPoints[birdType][i];
            }
        }

        for (int i = 0; i < start; ++i)
        {
            if (_mapBirdPoints[birdType][i] != ignore && _mapBirdPoints[birdType][i] != southPoint)
            {
                return _mapBirdPoints[birdType][i];
            }
        }

        return ignore;
    }

    public MapButterflyPoint GetRandomMapButterflyPoint(MapButterflyPoint ignore)
    {
        // Returns null when the area has no butterfly points.
        if (_mapButterflyPoints == null || _mapButterflyPoints.Length == 0)
        {
            return null;
        }

        int start = UnityEngine.Random.Range(0, _mapButterflyPoints.Length);

        for (int i = start; i < _mapButterflyPoints.Length; ++i)
        {
            if (_mapButterflyPoints[i] != ignore)
            {
                return _mapButterflyPoints[i];
            }
        }

        for (int i = 0; i < start; ++i)
        {
            if (_mapButterflyPoints[i] != ignore)
            {
                return _mapButterflyPoints[i];
            }
        }

        return ignore;
    }

    public void UpdateActive()
    {
        // Shows the area only if its config item exists and is active for MapManager's current
        // user, which is the visited user during a visit.
        AreaItem areaItem = AreaConfig.Current.GetItem(areaId);
        if (areaItem == null || !areaItem.IsActive(MapManager.Current.User))
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true only when the pause state actually changes.
    /// </summary>
    public bool PauseOrResume(bool pause)
    {
        if (_pause != pause)
        {
            _pause = pause;

            foreach (MapBird mapBird in _mapBirds)
            {
                mapBird.gameObject.SetActive(!_pause);
            }

            foreach (MapButterfly mapButterfly in _mapButterflys)
            {
                mapButterfly.gameObject.SetActive(!_pause);
            }

            if (_mapTerrestrialAnimals != null)
            {
                foreach (MapTerrestrialAnimal mapTerrestrialAnimal in _mapTerrestrialAnimals)
                {
                    mapTerrestrialAnimal.PauseOrResume(pause);
                }
            }
            return true;
        }
        return false;
    }

    private void LateUpdate()
    {
        if (!GameManager.Instance.IsActiveMapScene())
        {
            return;
        }

        // Birds step even when paused, receiving the flag; butterflies and ground animals step
        // only while unpaused.
        foreach (MapBird mapBird in _mapBirds)
        {
            mapBird.Step(_pause);
        }

        if (_pause)
        {
            return;
        }

        foreach (MapButterfly mapButterfly in _mapButterflys)
        {
            mapButterfly.Step();
        }

        if (_mapTerrestrialAnimals != null)
        {
            foreach (MapTerrestrialAnimal mapTerrestrialAnimal in _mapTerrestrialAnimals)
            {
                mapTerrestrialAnimal.Step();
            }
        }
    }
}
