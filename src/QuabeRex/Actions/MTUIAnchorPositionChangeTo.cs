/*
 * Captures the anchored position of the target's RectTransform at start and lerps it toward the
 * goal on each update.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target's RectTransform anchored position to the given one.
    /// </summary>
    public class MTUIAnchorPositionChangeTo : MTFiniteTimeAction
    {
        private readonly Vector2 _endPosition;
        private Vector2 _startPosition;
        private RectTransform _rectTransform;

        public MTUIAnchorPositionChangeTo(float duration, Vector2 anchoredPosition) : base(duration)
        {
            _endPosition = anchoredPosition;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Only the target's own RectTransform is used. Without one the action does nothing but
            // still lasts its full duration.
            _rectTransform = target.GetComponent<RectTransform>();
            if (_rectTransform != null)
            {
                _startPosition = _rectTransform.anchoredPosition;
            }
        }

        public override void Update(float progress)
        {
            if (_rectTransform != null)
            {
                // For example, going from (0,0) to (100,50), progress 0.5 gives (50,25).
                _rectTransform.anchoredPosition = Vector2.LerpUnclamped(_startPosition, _endPosition, progress);
            }
        }
    }
}
