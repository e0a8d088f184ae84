/*
 * Cutscene event that hides the actor's floating emoji, but only if it has one that is still
 * showing.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Character", "Floating Emoji Stop", CutsceneItemGenre.CharacterItem)]
	public class FloatingEmojiEventStop : CinemaActorEvent
	{
		public FloatingEmojiEventStop()
		{
		}

		public override void Trigger(GameObject actor)
		{
			MapCharactorObject mco = actor.GetComponent<MapCharactorObject>();
			if (mco != null)
			{
                mco.CloseFloatingEmoji();
			}
		}
	}
}
