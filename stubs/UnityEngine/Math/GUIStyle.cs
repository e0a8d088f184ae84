// Stand-in for Unity's GUIStyle: the look of an immediate-mode GUI element; it keeps its values.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}
