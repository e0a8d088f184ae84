// Stand-in for the engine's own per-frame work on built-in components (Unity runs it natively, beside the scripts' Update).
namespace UnityEngine
{
    internal interface IFrameUpdate
    {
        void FrameUpdate();
    }
}
