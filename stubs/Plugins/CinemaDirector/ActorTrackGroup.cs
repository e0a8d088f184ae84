// Stand-in for Cinema Director's ActorTrackGroup: a group of tracks whose actor items act on one actor.
using UnityEngine;

namespace CinemaDirector
{
    public class ActorTrackGroup : MonoBehaviour
    {
        [SerializeField] private Transform _actor;

        public Transform Actor { get { return _actor; } set { _actor = value; } }
    }
}
