using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Eases in over the first half and out over the second, with the rate as the power.
    /// </summary>
    public class MTEaseInOut : MTActionEase
    {
        public MTEaseInOut(MTFiniteTimeAction inner, float rate) : base(inner, rate)
        {
        }

        protected override float Ease(float progress)
        {
            float t = progress * 2f;
            if (t < 1f)
            {
                return 0.5f * (float)Math.Pow(t, _rate);
            }
            return 1f - 0.5f * (float)Math.Pow(2f - t, _rate);
        }
    }
}
