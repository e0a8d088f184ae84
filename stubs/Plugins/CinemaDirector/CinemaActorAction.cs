// Stand-in for Cinema Director's CinemaActorAction: a cutscene item acting on each actor of its track group for its duration.
using UnityEngine;

namespace CinemaDirector
{
    public abstract class CinemaActorAction : TimelineAction
    {
        public abstract void Trigger(GameObject actor);

        public virtual void UpdateTime(GameObject actor, float time, float deltaTime)
        {
        }

        public abstract void End(GameObject actor);

        public virtual void Stop(GameObject actor)
        {
        }

        public virtual void SetTime(GameObject actor, float time, float deltaTime)
        {
        }

        public virtual void ReverseTrigger(GameObject actor)
        {
        }

        public virtual void ReverseEnd(GameObject actor)
        {
        }
    }
}
