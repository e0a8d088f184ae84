/*
 * Starts every ParticleSystem on the actor and on all of its children. A null actor does nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("Particle System", "Play", CutsceneItemGenre.ActorItem)]
    public class PlayParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
            }
        }

        /// <summary>
        /// Playing the cutscene backwards past this event stops the same systems, which undoes the
        /// Play.
        /// </summary>
        public override void Reverse(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
            }
        }
    }
}
