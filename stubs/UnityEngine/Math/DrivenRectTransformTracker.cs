// Stand-in for Unity's DrivenRectTransformTracker: an editor-only record of driven RectTransforms; it keeps nothing.
namespace UnityEngine
{
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
