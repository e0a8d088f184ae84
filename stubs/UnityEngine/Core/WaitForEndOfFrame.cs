// Stand-in for Unity's WaitForEndOfFrame: a coroutine resumes after this frame's LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
