/*
 * Pauses every ParticleSystem on the actor and on all of its children. A null actor is ignored,
 * and the event has no reverse action.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("Particle System", "Pause", CutsceneItemGenre.ActorItem)]
    public class PauseParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Pause();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Pause();
                }
            }
        }
    }
}
