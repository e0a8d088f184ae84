// Stand-in for Unity's VerticalWrapMode: whether text is cut or overflows downwards.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate
    }
}
