/*
 * Singleton that creates the path effect prefab once, under its own transform, on the first Init
 * call.
 */
using UnityEngine;

public class PathHolder : QuabeRex.Singleton<PathHolder>
{
    GameObject _path;

    public PathHolder()
    {
    }

    public void Init()
    {
        if (_path == null)
        {
            _path = AssetUtility.InstantiatePrefab("Effects/Path/Path", true, true);
            _path.transform.SetParent(this.transform);
        }
    }

}
