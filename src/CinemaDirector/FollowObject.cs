/*
 * Cutscene action that makes the actor copy a target's world position and Euler rotation on every
 * update. Each target can be assigned directly or found by its hierarchy path in Awake.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Character", "Follow Object", CutsceneItemGenre.CharacterItem)]
    public class FollowObject : CinemaActorAction
    {
        public Transform positionTarget;
        public string positionPath;

        public Transform rotationTarget;
        public string rotationPath;

        public FollowObject()
        {
        }
        void Awake()
        {
            // A path that finds an object overrides the assigned Transform; a path that finds
            // nothing leaves the field unchanged.
            if (positionPath != null)
            {
                GameObject target= GameObject.Find (positionPath);
                if( target )
                {
                    positionTarget = target.transform;
                }
            }

            if (rotationPath != null)
            {
                GameObject target= GameObject.Find (rotationPath);
                if( target )
                {
                    rotationTarget = target.transform;
                }
            }
        }
        public override void Trigger(GameObject Actor)
        {
        }

        public override void UpdateTime(GameObject Actor, float runningTime, float deltaTime)
        {
            if (positionTarget != null)
            {
                Actor.transform.position = positionTarget.position;
            }
            if (rotationTarget != null)
            {
                // Copying eulerAngles sets the actor's full world rotation, not only its yaw.
                Actor.transform.eulerAngles = rotationTarget.eulerAngles;
            }
        }

        public override void SetTime(GameObject Actor, float time, float deltaTime)
        {
            base.SetTime(Actor, time, deltaTime);
            // When the timeline is scrubbed, the follow applies only inside the action's span,
            // from 0 up to but not including Duration.
            if (time >= 0 && time < Duration)
            {
                UpdateTime(Actor, time, deltaTime);
            }
        }

        public override void End(GameObject Actor)
        {
        }
    }
}
