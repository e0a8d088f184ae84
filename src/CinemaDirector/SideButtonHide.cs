/*
 * Cutscene actor event that calls Hide on the actor's MapButtonEntry when triggered; actors
 * without that component are left unchanged.
 */
using UnityEngine;
using CinemaDirector;

namespace CinemaDirector
{
    [CutsceneItem("uGUI", "HideSideButton", CutsceneItemGenre.ActorItem)]
    public class SideButtonHide : CinemaActorEvent
	{

        public SideButtonHide()
        {

        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Trigger(GameObject actor)
        {
            // GetComponent also returns derived entries, so the mail and daily bonus buttons are
            // matched here too.
            MapButtonEntry entry = actor.GetComponent<MapButtonEntry>();
            if (entry != null)
            {
                entry.Hide();
            }
        }
	}
} // namespace CinemaDirector
