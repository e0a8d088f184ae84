// Stand-in for Unity's Gizmos: editor scene-view drawing; it keeps the colour and draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
