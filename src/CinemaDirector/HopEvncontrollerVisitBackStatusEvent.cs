/*
 * Global cutscene event that, in play mode with a current HopEnvController, stores the
 * controller's VisitBackStatus and sets it to the chosen value; Reverse writes the stored value
 * back under the same conditions.
 */
using UnityEngine;
using CinemaDirector;

namespace CinemaDirector
{
    [CutsceneItem("HopEvncontroller", "Set VisitBackStatus", CutsceneItemGenre.GlobalItem)]
    public class HopEvncontrollerVisitBackStatusEvent : CinemaGlobalEvent
    {
        public HopEnvStatus status;

        private HopEnvStatus _beforeStatus;

        public override void Trigger()
        {
            if (!Application.isPlaying) { return; }
            if (HopEnvController.Current == null) { return; }
            // Saved before overwriting so Reverse can restore it.
            _beforeStatus = HopEnvController.Current.VisitBackStatus;
            HopEnvController.Current.VisitBackStatus = status;
        }

        public override void Reverse()
        {
            if (!Application.isPlaying) { return; }
            if (HopEnvController.Current == null) { return; }
            HopEnvController.Current.VisitBackStatus = _beforeStatus;
        }
    }
}
