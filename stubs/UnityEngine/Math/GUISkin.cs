// Stand-in for Unity's GUISkin: the set of immediate-mode GUI styles.
namespace UnityEngine
{
    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }
}
