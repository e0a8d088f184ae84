// Stand-in for Unity's UILineInfo: where a generated text line starts and how tall it is.
namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }
}
