/*
 * Works out each child's start offset and the total duration at construction. In Update it turns
 * its own progress into elapsed time and walks forward through the children, starting them lazily,
 * one at a time, on the same target. A finished child gets a final Update(1) and Stop before the
 * next one starts. Stop on the sequence reaches only the child still running.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions one after another; each starts when the one before it ends.
    /// </summary>
    public class MTSequence : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction[] _actions;
        private readonly float[] _starts;
        private int _current;
        private bool _finished;

        public MTSequence(params MTFiniteTimeAction[] actions) : base(0f)
        {
            _actions = actions;
            // Offsets come from child durations read here; for example, durations 1, 0 and 2 give
            // starts 0, 1 and 1 and a total of 3.
            _starts = new float[actions.Length];
            float total = 0f;
            for (int i = 0; i < actions.Length; i++)
            {
                _starts[i] = total;
                total += actions[i].Duration;
            }
            Duration = total;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            // -1 means no child has started yet. The first Update starts child 0, so restarting
            // the sequence begins again from the first child.
            _current = -1;
            _finished = false;
        }

        public override void Update(float progress)
        {
            if (_finished || _actions.Length == 0)
            {
                return;
            }
            float time = progress * Duration;
            if (_current < 0)
            {
                _current = 0;
                _actions[0].StartWithTarget(_target);
            }
            // One frame may cross several children, zero-length ones included. With the durations
            // above, time 1.5 ends child 0 and child 1 and updates child 2 with 0.25.
            while (true)
            {
                MTFiniteTimeAction action = _actions[_current];
                float start = _starts[_current];
                bool last = _current == _actions.Length - 1;
                // The last child ends when progress reaches 1 rather than on the summed time, so
                // float rounding in the offsets cannot leave it just short of done.
                bool ended = last ? progress >= 1f : time >= start + action.Duration;
                if (!ended)
                {
                    action.Update(action.Duration > 0f ? Mathf.Clamp01((time - start) / action.Duration) : 1f);
                    return;
                }
                action.Update(1f);
                action.Stop();
                if (last)
                {
                    // Keeps later Updates and Stop from touching children that have already ended.
                    _finished = true;
                    return;
                }
                _current++;
                _actions[_current].StartWithTarget(_target);
            }
        }

        public override void Stop()
        {
            if (_current >= 0 && !_finished)
            {
                _actions[_current].Stop();
            }
            base.Stop();
        }
    }
}
