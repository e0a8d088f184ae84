// Stand-in for Cinema Director's CinemaGlobalAction: a cutscene item acting on the scene from its firetime for its duration.
namespace CinemaDirector
{
    public abstract class CinemaGlobalAction : TimelineAction
    {
        public abstract void Trigger();

        public virtual void UpdateTime(float time, float deltaTime)
        {
        }

        public abstract void End();

        public virtual void Stop()
        {
        }
    }
}
