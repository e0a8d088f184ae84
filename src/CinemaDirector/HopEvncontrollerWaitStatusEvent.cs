/*
 * Spring event that holds the cutscene until the current HopEnvController reports the chosen
 * status. It listens for status updates for its whole lifetime, and the _trigger flag limits
 * ending to the span between OnTrigger and OnEnd. OnTrigger checks the current status at once, so
 * a status that already matches ends it immediately.
 */
using UnityEngine;
using QuabeRex;
using CinemaDirector;

namespace CinemaDirector
{
    [CutsceneItem("HopEvncontroller", "Wait Status", CutsceneItemGenre.GlobalItem)]
    public class HopEvncontrollerWaitStatusEvent : CinemaGlobalSpringEvent
    {
        public HopEnvStatus status;

        private bool _trigger = false;

        void Awake()
        {
            EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, TryEnd);
        }

        void OnDestroy()
        {
            EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, TryEnd);
        }

        protected override void OnTrigger()
        {
            _trigger = true;
            if (HopEnvController.Current == null)
            {
                // With no controller to wait on, the event ends right away.
                this.End();
            }
            else
            {
                TryEnd(HopEnvController.Current.Status);
            }
        }

        protected override void OnEnd()
        {
            _trigger = false;
        }

        protected override void OnReverse()
        {
        }

        void TryEnd(HopEnvStatus value)
        {
            if (_trigger && value == status)
            {
                this.End();
            }
        }
    }
}
