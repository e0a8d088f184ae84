/*
 * Pairs a target with its top-level action and a done flag that the manager reads to skip and
 * prune the state. Start, Step and Stop forward to the action, and once the flag is set it stays
 * set.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A running action and its target, as MTActionManager.RunActions returns it; hand it to
    /// MTActionManager.StopAction to stop the action early.
    /// </summary>
    public class MTActionState
    {
        private readonly GameObject _target;
        private readonly MTFiniteTimeAction _action;
        private bool _done;

        public MTActionState(GameObject target, MTFiniteTimeAction action)
        {
            _target = target;
            _action = action;
        }

        public GameObject Target
        {
            get { return _target; }
        }

        public MTFiniteTimeAction Action
        {
            get { return _action; }
        }

        public bool IsDone
        {
            get { return _done; }
        }

        internal void Start()
        {
            _action.StartWithTarget(_target);
        }

        internal void Step(float dt)
        {
            _action.Step(dt);
            // Finishing on its own only sets the flag; the action's Stop is not called on this
            // path.
            if (_action.IsDone)
            {
                _done = true;
            }
        }

        internal void Stop()
        {
            if (_done)
            {
                return;
            }
            // The flag is set before the action's Stop runs, so a second Stop, even one reached
            // from inside that call, returns at once.
            _done = true;
            _action.Stop();
        }
    }
}
