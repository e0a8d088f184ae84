// Stand-in for Unity's TextGenerationSettings: the layout inputs a TextGenerator measures with.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }
}
