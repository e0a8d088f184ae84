// Stand-in for Unity's UILineInfo: where a generated text line starts.
namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
    }
}
