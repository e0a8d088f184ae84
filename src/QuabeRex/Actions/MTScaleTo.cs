/*
 * Lerps the local scale from the value found at start to a fixed end scale; the float overloads
 * only build that end vector.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Scales the target's local scale to the given one; a single number scales all three axes.
    /// </summary>
    public class MTScaleTo : MTFiniteTimeAction
    {
        private readonly Vector3 _endScale;
        private Vector3 _startScale;

        public MTScaleTo(float duration, Vector3 scale) : base(duration)
        {
            _endScale = scale;
        }

        public MTScaleTo(float duration, float scale) : this(duration, new Vector3(scale, scale, scale))
        {
        }

        public MTScaleTo(float duration, float scaleX, float scaleY, float scaleZ) : this(duration, new Vector3(scaleX, scaleY, scaleZ))
        {
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Captured at start; for example, from (1,1,1), MTScaleTo with 2 gives
            // (1.25,1.25,1.25) at progress 0.25.
            _startScale = target.transform.localScale;
        }

        public override void Update(float progress)
        {
            // LerpUnclamped means progress outside 0..1 extrapolates past the start or end scale
            // instead of stopping there.
            _target.transform.localScale = Vector3.LerpUnclamped(_startScale, _endScale, progress);
        }
    }
}
