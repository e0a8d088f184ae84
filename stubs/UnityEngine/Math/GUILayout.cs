// Stand-in for Unity's GUILayout: automatic immediate-mode layout (OnGUI); nothing is drawn.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style)
        {
        }
    }
}
