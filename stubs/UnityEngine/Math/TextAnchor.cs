// Stand-in for Unity's TextAnchor: where text sits inside its box.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }
}
