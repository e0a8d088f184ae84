/*
 * Cutscene event that stops the actor's speech and image bubbles through its MapCharactorObject;
 * actors without that component are left alone.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Character", "Close Bubble", CutsceneItemGenre.CharacterItem)]
    public class CloseBubbleEvent : CinemaActorEvent
    {
        public CloseBubbleEvent()
        {
        }

        public override void Trigger(GameObject actor)
        {
            MapCharactorObject mco = actor.GetComponent<MapCharactorObject>();
            if (mco != null)
            {
                mco.CloseBubbleAction();
            }
        }
    }

}
