// Stand-in for Unity's SkinnedMeshRenderer: a Renderer that keeps its mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
