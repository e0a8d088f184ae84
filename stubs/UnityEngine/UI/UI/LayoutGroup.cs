// Stand-in for Unity's LayoutGroup: the base of components laying out their children, keeping padding; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        public RectOffset padding { get; set; } = new RectOffset();

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }
    }
}
