/*
 * In play mode, hands the actor's MapPoint, if it has one, to MapManager.Current.NextPoints; in
 * the editor, or for an actor without a MapPoint, triggering does nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("Navigation", "Trigger MapPointEvent", CutsceneItemGenre.TransformItem)]
    public class SetMapPointEvent : CinemaActorEvent
    {
        public SetMapPointEvent()
        {
        }

        public override void Trigger(GameObject actor)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            var mapPoint = actor.GetComponent<MapPoint>();
            if (mapPoint != null)
            {
                MapManager.Current.NextPoints = mapPoint;
            }
        }
    }
}
