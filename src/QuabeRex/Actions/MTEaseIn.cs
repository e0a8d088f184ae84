using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Starts slow and speeds up: progress to the power of the rate.
    /// </summary>
    public class MTEaseIn : MTActionEase
    {
        public MTEaseIn(MTFiniteTimeAction inner, float rate) : base(inner, rate)
        {
        }

        protected override float Ease(float progress)
        {
            return (float)Math.Pow(progress, _rate);
        }
    }
}
