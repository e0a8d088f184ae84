/*
 * Captures a start alpha when the action starts. On each update it writes the lerp toward the end
 * alpha, either to a CanvasGroup on the target or through the GameObject SetAlpha extension from
 * QuabeRex.Utils. Subclasses change only where the fade begins, by overriding StartAlpha.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target to an alpha: its CanvasGroup when it has one, otherwise every UI graphic,
    /// sprite and Spine skeleton under it, as setOpacity does.
    /// </summary>
    public class MTFadeTo : MTFiniteTimeAction
    {
        private readonly float _endAlpha;
        private float _startAlpha;
        private CanvasGroup _canvasGroup;

        public MTFadeTo(float duration, float alpha) : base(duration)
        {
            _endAlpha = alpha;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Looked up on the target itself, not on its children. A CanvasGroup found here takes
            // over both reading and writing the alpha.
            _canvasGroup = target.GetComponent<CanvasGroup>();
            // Must follow the CanvasGroup lookup, because StartAlpha reads _canvasGroup; MTFadeIn
            // overrides it to return 0.
            _startAlpha = StartAlpha();
        }

        public override void Update(float progress)
        {
            SetAlpha(Mathf.Lerp(_startAlpha, _endAlpha, progress));
        }

        protected virtual float StartAlpha()
        {
            if (_canvasGroup != null)
            {
                return _canvasGroup.alpha;
            }
            // Without a CanvasGroup, the first component found in this order supplies the start
            // alpha for the whole fade: a UI Graphic, then a SpriteRenderer, then a Spine
            // SkeletonRenderer, with inactive children included.
            Graphic graphic = _target.GetComponentInChildren<Graphic>(true);
            if (graphic != null)
            {
                return graphic.color.a;
            }
            SpriteRenderer sprite = _target.GetComponentInChildren<SpriteRenderer>(true);
            if (sprite != null)
            {
                return sprite.color.a;
            }
            SkeletonRenderer skeleton = _target.GetComponentInChildren<SkeletonRenderer>(true);
            if (skeleton != null)
            {
                return skeleton.Skeleton.A;
            }
            // With nothing to read, the fade starts from opaque; for example, an end alpha of 0 at
            // progress 0.25 gives 0.75.
            return 1f;
        }

        private void SetAlpha(float alpha)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = alpha;
            }
            else
            {
                _target.SetAlpha(alpha);
            }
        }
    }
}
