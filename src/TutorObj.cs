using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects a scene (the start box, the level) offers its tutorials, by the names the tutoConf
/// rows use in "gameObjNames".
/// </summary>
public class TutorObj
{
    private Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

    public TutorObj(string name)
    {
    }

    public void AddObject(string key, GameObject obj)
    {
        _objects[key] = obj;
    }

    public GameObject GetObject(string key)
    {
        GameObject obj;
        _objects.TryGetValue(key, out obj);
        return obj;
    }
}
