using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// A step placed on a tutorial's start or finish object; the tutorial runs each one's Execute.
    /// </summary>
    public abstract class ProjectBaseEvent : MonoBehaviour
    {
        public abstract void Execute();
    }
}
