// Stand-in for Unity's TouchPhase: the stage of a finger touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }
}
