// Stand-in for Unity's RaycastHit: what a physics ray hit (never filled here, as no collider is ever hit).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; }
        public Vector3 point { get; set; }
    }
}
