// Stand-in for Unity's Ray: its origin (nothing here reads the direction).
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _origin;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
        }

        public Vector3 origin { get { return _origin; } set { _origin = value; } }
    }
}
