/*
 * Reads the alpha of the Text on the target at start, then lerps it toward the end alpha on each
 * update through the setTextOpacity extension.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target's Text to an alpha, as setTextOpacity sets it.
    /// </summary>
    public class MTFontFadeTo : MTFiniteTimeAction
    {
        private readonly float _endAlpha;
        private float _startAlpha;
        private Text _text;

        public MTFontFadeTo(float duration, float alpha) : base(duration)
        {
            _endAlpha = alpha;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // Only the target's own Text is used. Without one the action changes nothing but still
            // runs for its full duration.
            _text = target.GetComponent<Text>();
            if (_text != null)
            {
                _startAlpha = _text.color.a;
            }
        }

        public override void Update(float progress)
        {
            if (_text != null)
            {
                _text.setTextOpacity(Mathf.Lerp(_startAlpha, _endAlpha, progress));
            }
        }
    }
}
