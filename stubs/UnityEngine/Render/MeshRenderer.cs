// Stand-in for Unity's MeshRenderer: a Renderer that draws nothing.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
