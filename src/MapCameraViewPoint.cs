/*
 * Holds a serialized camera position and orthographic size that mark a point the map camera can be
 * moved to; TargetView exposes the position read-only.
 */
using UnityEngine;

public class MapCameraViewPoint : MonoBehaviour
{
	[SerializeField]
	private Vector3 _targetView;
	public float cameraOrthographicSize;

	public Vector3 TargetView {
		get { return _targetView; }
	}
}
