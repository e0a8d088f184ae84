/*
 * Serializable data for a path of map points, each with a position and an idle flag, together with
 * a camera position.
 */
using UnityEngine;

[System.Serializable]
public class MapTerrestrialPoint
{
	public Vector3 pos;     // 点位坐标
	public bool canIdel;    // 静止的位置，不会移动和循环
}

[System.Serializable]
public class MapTerrestrialPath
{
	public Vector3 cameraPos;
	public MapTerrestrialPoint[] points;
}
