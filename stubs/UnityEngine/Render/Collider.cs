// Stand-in for Unity's Collider: a 3D collision shape that is only switched on or off; physics does nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
