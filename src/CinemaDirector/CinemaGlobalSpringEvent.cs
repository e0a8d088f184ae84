/*
 * Base for global cutscene events that can hold a playing cutscene until they finish. In loaded,
 * skipping, replaying or scrubbing states, Trigger runs the subclass hook and ends at once. In
 * other states it pauses the cutscene if _willPause is set and stays running until End is called.
 * Skip and Reverse close a running event through End.
 */
using CinemaDirector;
using QuabeRex;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// 特殊的事件类型
    /// </summary>
    public abstract class CinemaGlobalSpringEvent : CinemaGlobalEvent
    {
        /// <summary>
        /// 是否触发过
        /// </summary>
        private bool _triggered = false;
        /// <summary>
        /// 是否正在运行
        /// </summary>
        private bool _isRunning = false;

        /// <summary>
        /// 是否需要暂停
        /// </summary>
        [SerializeField]
        private bool _willPause = true;

        protected bool WillPause { get { return _willPause; } set { _willPause = value; } }

        protected abstract void OnTrigger();
        protected abstract void OnEnd();
        protected abstract void OnReverse();

        protected virtual bool CanTrigger
        {
            get { return true; }
        }

        /// <summary>
        /// _isRunning is set before OnTrigger so that a subclass calling End from inside OnTrigger
        /// clears it again; End clears it only when _willPause is true.
        /// </summary>
        public sealed override void Trigger()
        {
            _triggered = CanTrigger;

            if (_triggered == false)
            {
                return;
            }

            if (Cutscene.State == Cutscene.CutsceneState.Loaded ||
                Cutscene.State == Cutscene.CutsceneState.Skipping ||
                Cutscene.State == Cutscene.CutsceneState.Replaying ||
                Cutscene.State == Cutscene.CutsceneState.Scrubbing)
            {
                OnTrigger();
                this.End();
            }
            else
            {
                if (_willPause)
                {
                    Cutscene.Pause();
                }
                _isRunning = true;
                OnTrigger();
            }
        }

        public sealed override void Skip()
        {
            if (_isRunning)
            {
                End();
            }
        }

        public sealed override void Reverse()
        {
            // Also ends when CanTrigger had returned false; OnReverse runs in every case.
            if (_isRunning || _triggered == false)
            {
                End();
            }
            OnReverse();
        }

        protected void End()
        {
            // Resume and the running-flag reset both happen only when pausing is enabled; OnEnd
            // runs either way.
            if (_willPause)
            {
                Cutscene.Resume();
                _isRunning = false;
            }
            OnEnd();
        }
    }
}
