// Stand-in for Unity's Mesh: a geometry asset with nothing in it.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public void Clear(bool keepVertexLayout = true) { }
    }
}
