using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Where a bezier control point lies: the start-to-end vector turned by an angle picked in
    /// minAngle..maxAngle degrees and scaled by a rate picked in minRate..maxRate, added to the
    /// start. A negative rate puts the point behind the start.
    /// </summary>
    public class BesizeControlConfig
    {
        private readonly float _minAngle;
        private readonly float _maxAngle;
        private readonly float _minRate;
        private readonly float _maxRate;

        public BesizeControlConfig(float minAngle, float maxAngle, float minRate, float maxRate)
        {
            _minAngle = minAngle;
            _maxAngle = maxAngle;
            _minRate = minRate;
            _maxRate = maxRate;
        }

        public Vector3 GetControlPoint(Vector3 start, Vector3 end)
        {
            float angle = Random.Range(_minAngle, _maxAngle);
            float rate = Random.Range(_minRate, _maxRate);
            return start + Quaternion.Euler(0f, 0f, angle) * (end - start) * rate;
        }
    }
}
