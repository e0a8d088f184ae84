/*
 * Cutscene event that shows a floating emoji of the chosen type on the actor, with a screen offset
 * and a start delay.
 */
using UnityEngine;
namespace CinemaDirector
{
	[CutsceneItem("Character", "Floating Emoji Play", CutsceneItemGenre.CharacterItem)]
	public class FloatingEmojiEventPlay : CinemaActorEvent
    {
		[SerializeField]
        bool neverStop;
		[SerializeField]
		float delay;
		[SerializeField]
		float showTime;
		[SerializeField]
		FloatEmojiType  emojiType;
		[SerializeField]
		Vector2 offset=Vector2.zero;
        public FloatingEmojiEventPlay()
        {
        }

        public override void Trigger(GameObject actor)
        {
			MapCharactorObject mco = actor.GetComponent<MapCharactorObject>();
			if (mco != null)
            {
                // When neverStop is set, float.MaxValue replaces showTime, so the emoji stays up
                // until something closes it, such as FloatingEmojiEventStop.
                mco.ShowFoatingEmoji(emojiType,neverStop?float.MaxValue:showTime, offset, delay);
			}
        }
    }
}
