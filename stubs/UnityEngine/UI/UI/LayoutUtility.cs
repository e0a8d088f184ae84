// Stand-in for Unity's LayoutUtility: an element's sizes come from its Text's preferred size, else from its rect; no element has a minimum.
namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return 0f;
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            Text text = rect.GetComponent<Text>();
            if (text != null)
                return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return axis == 0 ? rect.rect.width : rect.rect.height;
        }
    }
}
