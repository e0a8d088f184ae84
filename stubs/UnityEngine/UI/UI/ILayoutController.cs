// Stand-in for Unity's ILayoutController: a component that sets the layout of RectTransforms.
namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }
}
