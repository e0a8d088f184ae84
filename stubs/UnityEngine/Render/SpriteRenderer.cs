// Stand-in for Unity's SpriteRenderer: a Renderer that keeps its sprite, tint and flip; it starts with its own default sprite material.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer()
        {
            sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
}
