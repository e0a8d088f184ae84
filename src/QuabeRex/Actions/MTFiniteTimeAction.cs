using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An action that changes its target over a fixed duration. The runner adds the frame time
    /// with Step; Update receives the progress from 0 to 1, so an action can also be driven by a
    /// sequence, a spawn or an ease. Tag lets a running action be stopped by its number.
    /// </summary>
    public abstract class MTFiniteTimeAction
    {
        private float _duration;
        private float _elapsed;
        private int _tag = -1;
        protected GameObject _target;

        protected MTFiniteTimeAction(float duration)
        {
            _duration = Mathf.Max(0f, duration);
        }

        public int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public float Duration
        {
            get { return _duration; }
            protected set { _duration = Mathf.Max(0f, value); }
        }

        internal float Elapsed
        {
            get { return _elapsed; }
        }

        public virtual bool IsDone
        {
            get { return _elapsed >= _duration; }
        }

        public virtual void StartWithTarget(GameObject target)
        {
            _target = target;
            _elapsed = 0f;
        }

        public virtual void Step(float dt)
        {
            _elapsed += dt;
            Update(_duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f);
        }

        public abstract void Update(float progress);

        public virtual void Stop()
        {
        }
    }
}
