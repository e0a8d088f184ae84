/*
 * Marked obsolete, this event walks the actor's MapCharactorObject to the event's transform when
 * in play mode and the cutscene is playing, then pauses the cutscene until the move callback
 * resumes it. In any other state it snaps the actor straight to the event's position and rotation.
 * Stop and Skip cancel an unfinished move and snap the actor to the target.
 */
using System;
using UnityEngine;

namespace CinemaDirector
{
    [Obsolete("This event is obsolete, please use SetDestinationEvent instead.")]
    [CutsceneItemAttribute("Navigation", "Set Destination Automatically (Obsolete)", CutsceneItemGenre.TransformItem)]
    public class SetDestinationAutomaticallyEvent : CinemaActorEvent
    {
        bool isRunning;

        /// <summary>
        /// Optional name looked up in CharactorMoveAnimConfig for this character; when found, its
        /// configured speed replaces moveSpeed.
        /// </summary>
        public string moveAnim = string.Empty;
        /// <summary>
        /// A value of zero or below leaves the character's speed unchanged.
        /// </summary>
        public float moveSpeed = -1f;

        public SetDestinationAutomaticallyEvent()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            
            isRunning = false;
        }

        public override void Trigger(GameObject actor)
        {
            if (Application.isPlaying && Cutscene.State == Cutscene.CutsceneState.Playing)
            {
                var charactor = actor.GetComponent<MapCharactorObject>();
                charactor.Animator.CrossFade(MapCharactorObject.StandAction, 0.1f);
                isRunning = true;
                charactor.MoveTo(transform, OnMoveFinish);

                if (!string.IsNullOrEmpty(moveAnim))
                {
                    var item = CharactorMoveAnimConfig.Current.GetAnimItem(charactor.id, moveAnim);
                    if (item != null)
                    {
                        charactor.CurrCharactorMoveAnimConfigItem = item;
                        // GetSpeed returns runSpeed only if moveAnim is the item's runAnim; with
                        // runSpeed 250 in config this gives 2.5.
                        moveSpeed = item.GetSpeed(moveAnim);
                    }
                }

                if (moveSpeed > 0)
                {
                    charactor.SetSpeed(moveSpeed);
                }

                // Stays paused until OnMoveFinish resumes it.
                Cutscene.Pause();
            }
            else
            {
                actor.transform.position = transform.position;
                actor.transform.rotation = transform.rotation;
            }
        }

        public override void Stop(GameObject actor)
        {
            if (Application.isPlaying && isRunning)
            {
                Skip(actor);
            }
        }

        public override void Skip(GameObject actor)
        {
            var charactor = actor.GetComponent<MapCharactorObject>();
            if (charactor != null && isRunning)
            {
                charactor.StopMoving();
                isRunning = false;

                actor.transform.position = transform.position;
                actor.transform.rotation = transform.rotation;
            }
        }

        void OnMoveFinish(MapCharactorObject charactor, bool interrupt)
        {
            // Resumes the cutscene whether the move completed or was interrupted.
            isRunning = false;
            Cutscene.Resume();
        }
    }
}
