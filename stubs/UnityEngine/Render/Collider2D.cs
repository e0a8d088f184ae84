// Stand-in for Unity's Collider2D: a 2D collision shape that keeps its offset; physics does nothing.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }
}
