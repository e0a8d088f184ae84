/*
 * At start, records the local euler angles and, for each axis, the shortest signed turn to the
 * goal. Each update rebuilds the rotation from the start angles plus that turn scaled by progress.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Turns the target's local rotation to the given euler angles, each axis the short way round.
    /// </summary>
    public class MTRotateTo : MTFiniteTimeAction
    {
        private readonly Vector3 _endAngles;
        private Vector3 _startAngles;
        private Vector3 _deltaAngles;

        public MTRotateTo(float duration, Vector3 eulerAngles) : base(duration)
        {
            _endAngles = eulerAngles;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Unity returns localEulerAngles in 0..360, possibly as different angles than were set
            // for the same rotation; the short-way delta below makes that harmless.
            _startAngles = target.transform.localEulerAngles;
            _deltaAngles = new Vector3(ShortAngle(_endAngles.x - _startAngles.x),
                                       ShortAngle(_endAngles.y - _startAngles.y),
                                       ShortAngle(_endAngles.z - _startAngles.z));
        }

        public override void Update(float progress)
        {
            _target.transform.localRotation = Quaternion.Euler(_startAngles + _deltaAngles * progress);
        }

        /// <summary>
        /// C# % keeps the sign of the dividend, so the result first lies in (-360, 360) and is then
        /// folded into [-180, 180]. For example, start 350 and end 10 give -340, then +20: a 20
        /// degree turn forward.
        /// </summary>
        private static float ShortAngle(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }
    }
}
