/*
 * Moves the actor through the spring-event base: in play mode OnTrigger sends the actor's
 * MapCharactorObject toward this event's transform, optionally at a configured speed, and the move
 * callback calls End. OnEnd, reached on arrival or through skip or reverse, stops any remaining
 * movement and places the actor on the pose captured in Initialize. It can also cross-fade to a
 * chosen Animator state.
 */
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// Sets the destination for the actor
    /// </summary>
    [CutsceneItemAttribute("Navigation", "Set Destination", CutsceneItemGenre.TransformItem)]
    public class SetDestinationEvent : CinemaActorSpringEvent
    {
        [SerializeField]
        private string _animatorStateName;
        [SerializeField]
        private float _transistionDuration = 0.25f;
        /// <summary>
        /// Passed to Animator.CrossFade; -1 lets the Animator play the first state with the given
        /// name on any layer.
        /// </summary>
        [SerializeField]
        private int _layer = -1;

        private Vector3 _position;
        private Quaternion _rotation;

        public string moveAnim = string.Empty;
        public float moveSpeed = -1f;

        public SetDestinationEvent()
        {
        }

        /// <summary>
        /// Outside play mode Trigger does nothing, and a later Reverse then calls End, which snaps
        /// the actor to the target pose.
        /// </summary>
        protected override bool CanTrigger
        {
            get
            {
                return Application.isPlaying;
            }
        }

        public override void Initialize(GameObject actor)
        {
            base.Initialize(actor);

            // Captured here, so later moves of the event's transform do not change where OnEnd
            // places the actor.
            _position = transform.position;
            _rotation = transform.rotation;
        }

        protected override void OnTrigger()
        {
            var charactor = Actor.GetComponent<MapCharactorObject>();

            charactor.Animator.CrossFade(MapCharactorObject.StandAction, 0.1f);
            charactor.MoveTo(transform, OnMoveFinish);

            if (!string.IsNullOrEmpty(moveAnim))
            {
                var item = CharactorMoveAnimConfig.Current.GetAnimItem(charactor.id, moveAnim);
                if (item != null)
                {
                    charactor.CurrCharactorMoveAnimConfigItem = item;
                    moveSpeed = item.GetSpeed(moveAnim);
                }
            }

            // A speed found by the lookup above overrides the serialized moveSpeed; -1 keeps the
            // character's own speed.
            if (moveSpeed > 0)
            {
                charactor.SetSpeed(moveSpeed);
            }
        }

        protected override void OnEnd()
        {
            var actor = Actor.GetComponent<MapCharactorObject>();
            if (actor.IsMovingStatus())
            {
                actor.StopMoving();
            }

            actor.transform.position = _position;
            actor.transform.rotation = _rotation;

            if (_animatorStateName != string.Empty)
            {
                var animator = Actor.GetComponent<Animator>();
                animator.CrossFade(_animatorStateName, _transistionDuration, _layer);
            }
        }

        protected override void OnReverse()
        {
        }

        void OnMoveFinish(MapCharactorObject charactor, bool interrupt)
        {
            // Unity's overloaded null check is true once this component is destroyed, so a late
            // move callback does not run End on a destroyed event.
            if (this != null)
            {
                End();
            }
        }
    }
}
