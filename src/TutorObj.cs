using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects a scene (the start box, the level) offers its tutorials, by the names the tutoConf
/// rows use in "gameObjNames".
/// </summary>
public class TutorObj
{
    private string _name;
    private Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

    public TutorObj(string name)
    {
        _name = name;
    }

    public string name
    {
        get { return _name; }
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
