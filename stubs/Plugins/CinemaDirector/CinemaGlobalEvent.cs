// Stand-in for Cinema Director's CinemaGlobalEvent: an instant cutscene item that acts on the scene, not on an actor.
namespace CinemaDirector
{
    public abstract class CinemaGlobalEvent : TimelineItem
    {
        public bool skippable = true;

        public abstract void Trigger();

        public virtual void Reverse()
        {
        }

        public virtual void Skip()
        {
        }

        public virtual void Stop()
        {
        }
    }
}
