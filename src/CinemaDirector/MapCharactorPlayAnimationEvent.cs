using UnityEngine;
namespace CinemaDirector
{
    /// <summary>
    /// Triggers an Animator to play a particular State.
    /// </summary>
    [CutsceneItem("Character", "PlayAnimationEvent", CutsceneItemGenre.CharacterItem)]
    public class MapCharactorPlayAnimationEvent : CinemaActorEvent
    {
        /// <summary>
        /// The state name to play on the Animator.
        /// </summary>
        public string StateName;
        
        public MapCharactorPlayAnimationEvent()
        {
        }

        /// <summary>
        /// Goes through MapCharactorObject.PlayAnim, so bubble rules for this animation apply
        /// outside cutscene ownership.
        /// </summary>
        public override void Trigger(GameObject actor)
        {
			MapCharactorObject mco = actor.GetComponent<MapCharactorObject>();
            if (mco == null)
            {
                return;
            }
            mco.PlayAnim(StateName);
        }
    }
}
