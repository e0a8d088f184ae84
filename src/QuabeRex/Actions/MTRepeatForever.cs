/*
 * Drives one inner action through Step and restarts it on the same target whenever it reports
 * done, carrying any leftover time into the new run.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Restarts its action each time it ends, until it is stopped.
    /// </summary>
    public class MTRepeatForever : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction _action;

        public MTRepeatForever(MTFiniteTimeAction action) : base(float.PositiveInfinity)
        {
            _action = action;
        }

        /// <summary>
        /// It is never done, so the manager keeps it until it is stopped.
        /// </summary>
        public override bool IsDone
        {
            get { return false; }
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            _action.StartWithTarget(target);
        }

        /// <summary>
        /// Update is empty, so the inner action advances only through this Step, as MTActionManager
        /// calls it.
        /// </summary>
        public override void Step(float dt)
        {
            _action.Step(dt);
            if (_action.IsDone)
            {
                // Time past the end is carried over: with duration 1 and elapsed 1.3, the inner
                // action restarts and is stepped 0.3. At most one restart happens per frame, and
                // with zero duration nothing is carried.
                float overrun = _action.Elapsed - _action.Duration;
                _action.StartWithTarget(_target);
                if (overrun > 0f && _action.Duration > 0f)
                {
                    _action.Step(overrun);
                }
            }
        }

        public override void Update(float progress)
        {
        }

        public override void Stop()
        {
            _action.Stop();
            base.Stop();
        }
    }
}
