// Stand-in for Unity's Text: a Graphic keeping a string and its font settings, measured by a TextGenerator for its preferred size.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private readonly TextGenerator _layoutGenerator = new TextGenerator();
        private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public bool supportRichText { get; set; } = true;

        public bool resizeTextForBestFit { get; set; }

        public int resizeTextMinSize { get; set; } = 10;

        public int resizeTextMaxSize { get; set; } = 40;

        public TextGenerator cachedTextGeneratorForLayout
        {
            get
            {
                _layoutGenerator.Populate(_text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f)));
                return _layoutGenerator;
            }
        }

        public virtual float preferredWidth
        {
            // Unity divides both preferred sizes by pixelsPerUnit; this stub does not.
            get { return _layoutGenerator.GetPreferredWidth(_text, GetGenerationSettings(Vector2.zero)); }
        }

        public virtual float preferredHeight
        {
            get { return _layoutGenerator.GetPreferredHeight(_text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f))); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // Unlike Unity, font, rich text and best fit are left out, and spacing and wrapping
            // are fixed.
            return new TextGenerationSettings
            {
                fontSize = fontSize,
                lineSpacing = 1f,
                horizontalOverflow = HorizontalWrapMode.Wrap,
                generationExtents = extents,
            };
        }
    }
}
