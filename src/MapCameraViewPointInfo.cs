/*
 * Moves the map camera from its current local position and orthographic size toward a target over
 * a fixed time. Tigger must run first to capture the start values and reset the clock. Each Update
 * then advances the clock, optionally reshapes progress through the TimeFunc, and lerps the
 * position and, when the target size is positive, the size. NeedTime reports the seconds left, or
 * -1 when the length is not positive or has been passed.
 */
using UnityEngine;

public class MapCameraViewPointInfo
{
	public delegate float TimeFunc (float time);

	private Vector3 _target;
	private float _targetOrthographicSize;
	private float _timeLength;
	private Vector3 _start;
	private float _startOrthographicSize;
	private float _timeCount;
	private TimeFunc _timeFunc;

	public MapCameraViewPointInfo (Vector3 target, float targetOrthographicSize, float timeLength, TimeFunc timeFunc)
	{
		_target = target;
		_targetOrthographicSize = targetOrthographicSize;
		_timeLength = timeLength;
		_timeFunc = timeFunc;
	}

	public void Tigger (MapCamera mapCamera)
	{
		_start = mapCamera.camera.transform.localPosition;
		_startOrthographicSize = mapCamera.camera.orthographicSize;
		_timeCount = 0f;
	}

	public void Update (MapCamera mapCamera, float delt)
	{
		_timeCount += delt;
		// Mathf.Lerp clamps progress to 0..1; for example 0.3 s into a 1.2 s move gives 0.25.
		float time = Mathf.Lerp (0, 1, _timeCount / _timeLength);
		if (_timeFunc != null) {
			time = _timeFunc (time);
		}
		mapCamera.camera.transform.localPosition = Vector3.Lerp (_start, _target, time);
		// A target size of zero or below leaves the zoom untouched.
		if (_targetOrthographicSize > 0)
			mapCamera.camera.orthographicSize = Mathf.Lerp (_startOrthographicSize, _targetOrthographicSize, time);
	}

	/// 目标相机相对坐标。
	public Vector3 Target {
		get { return _target; }
	}

	public float NeedTime ()
	{
		if (_timeLength <= 0 || _timeCount > _timeLength) {
			return -1;
		}
		return _timeLength - _timeCount;
	}
}
