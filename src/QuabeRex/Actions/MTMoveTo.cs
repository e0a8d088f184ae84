using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target from where it is to a local position, or to a world position when isWorld
    /// is set.
    /// </summary>
    public class MTMoveTo : MTFiniteTimeAction
    {
        private readonly Vector3 _endPosition;
        private readonly bool _isWorld;
        private Vector3 _startPosition;

        public MTMoveTo(float duration, Vector3 position, bool isWorld = false) : base(duration)
        {
            _endPosition = position;
            _isWorld = isWorld;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            _startPosition = _isWorld ? target.transform.position : target.transform.localPosition;
        }

        public override void Update(float progress)
        {
            Vector3 position = Vector3.LerpUnclamped(_startPosition, _endPosition, progress);
            if (_isWorld)
            {
                _target.transform.position = position;
            }
            else
            {
                _target.transform.localPosition = position;
            }
        }
    }
}
