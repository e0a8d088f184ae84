// Stand-in for Unity's HorizontalOrVerticalLayoutGroup: keeps spacing and how children are sized.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childControlWidth { get; set; } = true;

        public bool childControlHeight { get; set; } = true;
    }
}
