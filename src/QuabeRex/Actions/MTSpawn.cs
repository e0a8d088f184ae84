/*
 * Starts every child on the same target together. On each update it turns its own progress into
 * elapsed time and gives each child its own clamped progress, and Stop reaches all children.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions side by side; it lasts as long as the longest of them.
    /// </summary>
    public class MTSpawn : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction[] _actions;

        public MTSpawn(params MTFiniteTimeAction[] actions) : base(0f)
        {
            _actions = actions;
            float longest = 0f;
            for (int i = 0; i < actions.Length; i++)
            {
                longest = Mathf.Max(longest, actions[i].Duration);
            }
            // This is the longest child duration, or 0 with no children; for example, children of
            // 1 and 4 seconds make a 4 second spawn.
            Duration = longest;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            for (int i = 0; i < _actions.Length; i++)
            {
                _actions[i].StartWithTarget(target);
            }
        }

        public override void Update(float progress)
        {
            float time = progress * Duration;
            for (int i = 0; i < _actions.Length; i++)
            {
                MTFiniteTimeAction action = _actions[i];
                // At time 2 in that example, the first child gets 1, held there since it ended,
                // and the second gets 0.5. A zero-length child gets 1 on every update.
                action.Update(action.Duration > 0f ? Mathf.Clamp01(time / action.Duration) : 1f);
            }
        }

        /// <summary>
        /// Stops every child, including those that already reached 1.
        /// </summary>
        public override void Stop()
        {
            for (int i = 0; i < _actions.Length; i++)
            {
                _actions[i].Stop();
            }
            base.Stop();
        }
    }
}
