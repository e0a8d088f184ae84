/*
 * Offsets the local position from where it stood at start and writes the absolute result on each
 * update.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target's local position by an offset.
    /// </summary>
    public class MTMoveBy : MTFiniteTimeAction
    {
        private readonly Vector3 _delta;
        private Vector3 _startPosition;

        public MTMoveBy(float duration, Vector3 delta) : base(duration)
        {
            _delta = delta;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Captured at start, so the offset is relative to the position when the action begins;
            // for example, start (1,0,0) with delta (2,0,0) is at (2,0,0) at progress 0.5.
            _startPosition = target.transform.localPosition;
        }

        public override void Update(float progress)
        {
            // The result is assigned, not added, so any other change to localPosition during the
            // move is overwritten.
            _target.transform.localPosition = _startPosition + _delta * progress;
        }
    }
}
