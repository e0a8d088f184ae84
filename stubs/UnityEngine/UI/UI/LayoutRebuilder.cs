// Stand-in for Unity's LayoutRebuilder: layout requests are accepted; no layout is computed.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
