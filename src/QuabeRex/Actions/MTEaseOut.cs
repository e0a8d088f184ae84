using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Starts fast and slows down: progress to the power of one over the rate.
    /// </summary>
    public class MTEaseOut : MTActionEase
    {
        public MTEaseOut(MTFiniteTimeAction inner, float rate) : base(inner, rate)
        {
        }

        protected override float Ease(float progress)
        {
            return (float)Math.Pow(progress, 1f / _rate);
        }
    }
}
