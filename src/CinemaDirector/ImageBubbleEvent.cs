/*
 * Cutscene event that shows one randomly chosen sprite in the actor's image bubble after a delay,
 * with auto stop turned on.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Character", "Image Bubble", CutsceneItemGenre.CharacterItem)]
    public class ImageBubbleEvent : CinemaActorEvent
    {
        [SerializeField]
        float delay;
        [SerializeField]
        string[] contents;

        public ImageBubbleEvent()
        {
        }

        public override void Trigger(GameObject actor)
        {
            // An empty list shows nothing. Otherwise, Random.Range with int bounds excludes the
            // upper bound, so the index runs from 0 to Length - 1.
            if (contents.Length == 0)
            {
                return;
            }
            MapCharactorObject mco = actor.GetComponent<MapCharactorObject>();
            if (mco != null && mco.headRoot != null)
            {
                ImaginationBubble bubble = mco.headRoot.Bubble<ImaginationBubble>();
                if (bubble != null)
                {
                    bubble.Image(delay, contents[Random.Range(0, contents.Length)], true, mco.IsBubbleUsePadding());
                }
            }
        }
    }
}
