// Stand-in for Unity's HorizontalWrapMode: whether text wraps or overflows sideways.
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap
    }
}
