// Stand-in for Unity's GUITexture: a full-screen image overlay that keeps its texture, tint and inset.
namespace UnityEngine
{
    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
    }
}
