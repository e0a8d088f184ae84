/*
 * Cutscene global event that, while playing, sets the current map camera's Operable flag to the
 * configured value, and puts the earlier flag back when the cutscene reverses. Both directions do
 * nothing in edit mode or when no environment controller is current.
 */
using UnityEngine;

namespace CinemaDirector {
    [CutsceneItem("UI", "MapCamera Operation", CutsceneItemGenre.GlobalItem)]
    public class MapCameraOperationEvent : CinemaGlobalEvent {
        public bool operable;
        private bool _beforeOperable;

        public override void Trigger() {
            if (!Application.isPlaying) {
                return;
            }

            if (HopEnvController.Current == null) {
                return;
            }

            // Saved so Reverse can put it back; a second Trigger before Reverse overwrites the
            // saved value.
            _beforeOperable = HopEnvController.Current.mapCamera.Operable;
            HopEnvController.Current.mapCamera.Operable = operable;
        }

        public override void Reverse() {
            if (!Application.isPlaying) {
                return;
            }

            if (HopEnvController.Current == null) {
                return;
            }

            HopEnvController.Current.mapCamera.Operable = _beforeOperable;
        }
    }
}
