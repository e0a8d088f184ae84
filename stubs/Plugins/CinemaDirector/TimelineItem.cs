// Stand-in for Cinema Director's TimelineItem: an item on a cutscene's timeline, fired at its firetime by the Cutscene above it.
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    public abstract class TimelineItem : MonoBehaviour
    {
        [SerializeField] protected float firetime;

        public float Firetime { get { return firetime; } set { firetime = value; } }

        public Cutscene Cutscene { get { return GetComponentInParent<Cutscene>(); } }

        /// <summary>
        /// The actor of the actor track group this item sits under; empty for items outside one.
        /// </summary>
        public List<Transform> GetActors()
        {
            List<Transform> actors = new List<Transform>();
            ActorTrackGroup group = GetComponentInParent<ActorTrackGroup>();
            if (group != null && group.Actor != null)
            {
                actors.Add(group.Actor);
            }
            return actors;
        }

        public virtual void Initialize()
        {
        }

        public virtual void SetDefaults()
        {
        }
    }
}
