// Stand-in for Unity's FontStyle: normal, bold and italic text.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal
    }
}
