using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An action with no duration: it does its work once, when its turn comes.
    /// </summary>
    public abstract class MTActionInstant : MTFiniteTimeAction
    {
        private bool _executed;

        protected MTActionInstant() : base(0f)
        {
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            _executed = false;
        }

        public override void Update(float progress)
        {
            if (_executed)
            {
                return;
            }
            _executed = true;
            Execute();
        }

        protected abstract void Execute();
    }
}
