using UnityEngine;

namespace QuabeRex.Effects
{
    /// <summary>
    /// A ray shot from a colour bomb to a target piece: its head (the effect given) runs from the
    /// source to the target over the duration and then stays on the target while it moves.
    /// Progress is how far along the head is, 0 to 1.
    /// </summary>
    public class LaserRay : MonoBehaviour
    {
        private Transform _head;
        private GameObject _target;
        private Vector3 _targetPos;
        private float _duration;
        private float _time;
        private float _progress;

        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = Mathf.Clamp01(value);
                Refresh();
            }
        }

        /// <summary>
        /// Makes the ray under parent at source (local), aiming at target (local to the ray).
        /// </summary>
        public static GameObject CreateRender(Transform parent, Vector3 source, Vector3 target, float duration, GameObject head, GameObject targetObj)
        {
            GameObject go = new GameObject("LaserRay");
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source;
            LaserRay ray = go.AddComponent<LaserRay>();
            ray._targetPos = target;
            ray._duration = duration;
            ray._target = targetObj;
            ray._head = head.transform;
            ray._head.SetParent(go.transform, false);
            ray.Progress = 0f;
            return go;
        }

        private void Update()
        {
            if (_progress < 1f)
            {
                _time += Time.deltaTime;
                Progress = _duration > 0f ? _time / _duration : 1f;
            }
            else
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            if (_target != null)
            {
                _targetPos = transform.InverseTransformPoint(_target.transform.position);
            }
            Vector3 tip = _targetPos * _progress;
            _head.localPosition = new Vector3(tip.x, tip.y, _head.localPosition.z);
        }
    }
}
