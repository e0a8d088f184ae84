using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Puts the target at a position at once: a local position, or a world position when isWorld
    /// is set.
    /// </summary>
    public class MTPlace : MTActionInstant
    {
        private readonly Vector3 _position;
        private readonly bool _isWorld;

        public MTPlace(Vector3 position, bool isWorld = false)
        {
            _position = position;
            _isWorld = isWorld;
        }

        protected override void Execute()
        {
            if (_isWorld)
            {
                _target.transform.position = _position;
            }
            else
            {
                _target.transform.localPosition = _position;
            }
        }
    }
}
