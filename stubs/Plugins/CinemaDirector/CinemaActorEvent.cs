// Stand-in for Cinema Director's CinemaActorEvent: an instant cutscene item triggered once for each actor of its track group.
using UnityEngine;

namespace CinemaDirector
{
    public abstract class CinemaActorEvent : TimelineItem
    {
        public abstract void Trigger(GameObject actor);

        public virtual void Initialize(GameObject actor)
        {
        }

        public virtual void Reverse(GameObject actor)
        {
        }

        public virtual void Skip(GameObject actor)
        {
        }

        public virtual void Stop(GameObject actor)
        {
        }
    }
}
