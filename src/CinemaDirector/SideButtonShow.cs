/*
 * Cutscene actor event that force-shows a side button picked by boxType rather than by the actor,
 * finding the first matching entry in the scene.
 */
using UnityEngine;
using CinemaDirector;

namespace CinemaDirector
{
    [CutsceneItem("uGUI", "ShowSideButton", CutsceneItemGenre.ActorItem)]
    public class SideButtonShow : CinemaActorEvent
    {

        public enum BoxType
        {
            Email,
            DailyBonus,
            Download
        }

        public BoxType boxType;

        public SideButtonShow()
        {

        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Trigger(GameObject actor)
        {
            // The actor argument is not used; FindObjectOfType returns null when no such entry
            // exists in the scene, so the entry must be present before the event triggers.
            switch (boxType)
            {
                case BoxType.Email:
                    FindObjectOfType<HopUIMailBoxEntry>().ForceShow();
                    break;
                case BoxType.DailyBonus:
                    FindObjectOfType<HopUIDailyBonusEntry>().ForceShow();
                    break;
                case BoxType.Download:
                    break;
                    
            }
        }

    }
} // namespace CinemaDirector
