/*
 * Wraps a finite-time action so it runs over the same duration with its progress bent by a
 * subclass's Ease. Start, update and stop are passed on to the inner action, which only gets the
 * eased progress and is never stepped itself.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an inner action over the same duration with its progress reshaped by a rate.
    /// </summary>
    public abstract class MTActionEase : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction _inner;
        protected readonly float _rate;

        /// <summary>
        /// The duration is read from the inner action once, here.
        /// </summary>
        protected MTActionEase(MTFiniteTimeAction inner, float rate) : base(inner.Duration)
        {
            _inner = inner;
            _rate = rate;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            _inner.StartWithTarget(target);
        }

        public override void Update(float progress)
        {
            _inner.Update(Ease(progress));
        }

        public override void Stop()
        {
            _inner.Stop();
            base.Stop();
        }

        protected abstract float Ease(float progress);
    }
}
