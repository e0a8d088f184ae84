using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target's local position along a cubic bezier from where it is to the config's
    /// end position.
    /// </summary>
    public class MTBezierTo : MTFiniteTimeAction
    {
        private readonly MTBezierConfig _config;
        private Vector3 _startPosition;

        public MTBezierTo(float duration, MTBezierConfig config) : base(duration)
        {
            _config = config;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            _startPosition = target.transform.localPosition;
        }

        public override void Update(float progress)
        {
            float u = 1f - progress;
            _target.transform.localPosition = u * u * u * _startPosition
                + 3f * u * u * progress * _config.ControlPoint1
                + 3f * u * progress * progress * _config.ControlPoint2
                + progress * progress * progress * _config.EndPosition;
        }
    }
}
