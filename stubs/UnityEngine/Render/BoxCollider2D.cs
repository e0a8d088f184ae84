// Stand-in for Unity's BoxCollider2D: a 2D box that keeps its size.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }
}
