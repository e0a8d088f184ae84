// Stand-in for Unity's VerticalLayoutGroup: a layout group stacking its children top to bottom.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
