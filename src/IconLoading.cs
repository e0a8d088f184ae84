/*
 * Spins a loading icon around the negative Z axis at speed degrees per second.
 */
using UnityEngine;

public class IconLoading : MonoBehaviour {

	public float speed = 360;

	float _passedTime;
	Transform _trans;

	void Awake() {
		_trans = transform;
	}

	void Update () {
        // The angle is computed from total time rather than accumulated each frame. With speed 360
        // the icon makes one full turn per second.
        _trans.localRotation = Quaternion.AngleAxis(speed * Time.timeSinceLevelLoad, -Vector3.forward);
	}
}
