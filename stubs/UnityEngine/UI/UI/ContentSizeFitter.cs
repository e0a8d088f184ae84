// Stand-in for Unity's ContentSizeFitter: keeps how each axis fits its content; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            PreferredSize = 2,
        }

        public FitMode horizontalFit { get; set; }

        public FitMode verticalFit { get; set; }

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }
    }
}
