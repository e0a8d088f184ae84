// Stand-in for Unity's GUI: immediate-mode drawing state (OnGUI); nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
    }
}
