// Stand-in for Cinema Director's TimelineAction: a timeline item that runs from its firetime for its duration.
using UnityEngine;

namespace CinemaDirector
{
    public abstract class TimelineAction : TimelineItem
    {
        [SerializeField] protected float duration;

        public float Duration { get { return duration; } set { duration = value; } }

        internal float EndTime { get { return firetime + duration; } }
    }
}
