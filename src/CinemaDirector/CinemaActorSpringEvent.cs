/*
 * Serves as the base for actor events that start some work and, unless WillPause is off, keep the
 * cutscene paused until that work finishes. Subclasses supply OnTrigger, OnEnd and OnReverse and
 * call End when their work completes. End resumes the cutscene, clears the running flag and runs
 * OnEnd. Skip and Reverse also call End while the event is still running.
 */
using UnityEngine;

namespace CinemaDirector
{
    public abstract class CinemaActorSpringEvent : CinemaActorEvent
    {
        /// <summary>
        /// Assigned in Initialize; subclass hooks read it, so Initialize must run before Trigger.
        /// </summary>
        protected GameObject Actor { get; private set; }

        [SerializeField]
        private bool _willPause = true;
        protected bool WillPause { get { return _willPause; } set { _willPause = value; } }

        protected abstract void OnTrigger();
        protected abstract void OnEnd();
        protected abstract void OnReverse();
        protected virtual bool CanTrigger { get { return true; } }

        private bool _isRunning;
        private bool _triggered;

        public override void Initialize(GameObject actor)
        {
            base.Initialize(actor);

            Actor = actor;
        }

        /// <summary>
        /// Trigger this event is applicable.
        /// </summary>
        /// <param name="actor">Not used for this event.</param>
        public sealed override void Trigger(GameObject actor)
        {
            // Remembered so Reverse can tell an event that was refused here from one that ran.
            _triggered = CanTrigger;
            if (!_triggered)
            {
                return;
            }

            // Outside normal playback nothing waits for the work, so it runs and ends at once,
            // without pausing and without marking the event running.
            if (Cutscene.State == Cutscene.CutsceneState.Stopped ||
                Cutscene.State == Cutscene.CutsceneState.Skipping ||
                Cutscene.State == Cutscene.CutsceneState.Replaying ||
                Cutscene.State == Cutscene.CutsceneState.Scrubbing)
            {
                OnTrigger();
                End();

                return;
            }

            if (_willPause)
            {
                base.Cutscene.Pause();
            }

            // Stays true until End; Skip and Reverse use it to end work still in progress.
            _isRunning = true;
            OnTrigger();
        }

        /// <summary>
        /// Stop execution of this event.
        /// </summary>
        /// <param name="actor">Not used for this event.</param>
        public sealed override void Skip(GameObject actor)
        {
            if (_isRunning)
            {
                End();
            }
        }

        public sealed override void Reverse(GameObject actor)
        {
            // If it was skipped, end it.
            if (_isRunning || !_triggered)
            {
                End();
            }
            OnReverse();
        }

        protected void End()
        {
            if (_willPause)
            {
                base.Cutscene.Resume();
            }
            _isRunning = false;

            OnEnd();
        }
    }
}
