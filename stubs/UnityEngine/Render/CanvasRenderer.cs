// Stand-in for Unity's CanvasRenderer: the component through which a UI graphic is drawn; draws nothing.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
    }
}
