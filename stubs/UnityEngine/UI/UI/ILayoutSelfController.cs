// Stand-in for Unity's ILayoutSelfController: a layout controller that sets its own RectTransform.
namespace UnityEngine.UI
{
    public interface ILayoutSelfController : ILayoutController
    {
    }
}
