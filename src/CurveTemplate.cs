using System;
using UnityEngine;

/// <summary>
/// Moves, scales and turns a target along animation curves once isExecute is set. Each curve maps
/// progress (0..1 over info.duration, after info.delay) to the share of the info's distance,
/// scale or rotation applied on top of the target's local placement captured when it started.
/// The path curve bends the move sideways, to the left of the direction for a positive
/// info.path and to the right for a negative one. At the end endCallBack runs and, with
/// info.autoDestroy, the template object is destroyed.
/// </summary>
public class CurveTemplate : MonoBehaviour
{
    [Serializable]
    public class CurveInfo
    {
        public float delay;
        public float duration = 1f;
        public float distanceX;
        public float distanceY;
        public float distanceZ;
        public float scaleX;
        public float scaleY;
        public int rotationZ;
        public int path = 1;
        public bool autoDestroy = true;
    }

    public CurveInfo info = new CurveInfo();
    public AnimationCurve moveX = Linear();
    public AnimationCurve moveY = Linear();
    public AnimationCurve moveZ = Linear();
    public AnimationCurve pathCurve = new AnimationCurve();
    public AnimationCurve scaleCurveX = Linear();
    public AnimationCurve scaleCurveY = Linear();
    public AnimationCurve rotationCurve = Linear();

    public Transform target;
    public Action endCallBack;

    private bool _isExecute;
    private float _time;
    private Vector3 _startPos;
    private Vector3 _startScale;
    private float _startRotationZ;

    public bool isExecute
    {
        get { return _isExecute; }
        set
        {
            if (value == _isExecute)
            {
                return;
            }
            _isExecute = value;
            if (value)
            {
                _time = 0f;
                _startPos = target.localPosition;
                _startScale = target.localScale;
                _startRotationZ = target.localEulerAngles.z;
            }
        }
    }

    public float Duration
    {
        get { return info.duration; }
    }

    /// <summary>
    /// The time from start to end, delay included.
    /// </summary>
    public float Length
    {
        get { return info.delay + info.duration; }
    }

    private static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    }

    private void Update()
    {
        if (!_isExecute)
        {
            return;
        }
        if (target == null)
        {
            _isExecute = false;
            return;
        }
        _time += Time.deltaTime;
        if (_time < info.delay)
        {
            return;
        }
        float progress = info.duration > 0f ? Mathf.Clamp01((_time - info.delay) / info.duration) : 1f;
        Apply(progress);
        if (progress >= 1f)
        {
            _isExecute = false;
            if (endCallBack != null)
            {
                endCallBack();
            }
            if (info.autoDestroy)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Apply(float progress)
    {
        float side = pathCurve.Evaluate(progress) * info.path;
        target.localPosition = _startPos + new Vector3(
            info.distanceX * moveX.Evaluate(progress) - info.distanceY * side,
            info.distanceY * moveY.Evaluate(progress) + info.distanceX * side,
            info.distanceZ * moveZ.Evaluate(progress));
        target.localScale = _startScale + new Vector3(
            info.scaleX * scaleCurveX.Evaluate(progress),
            info.scaleY * scaleCurveY.Evaluate(progress),
            0f);
        Vector3 euler = target.localEulerAngles;
        euler.z = _startRotationZ + info.rotationZ * rotationCurve.Evaluate(progress);
        target.localEulerAngles = euler;
    }
}
