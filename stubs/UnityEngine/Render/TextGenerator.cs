// Stand-in for Unity's TextGenerator: measures and line-breaks text with a fixed advance of half the font size per character and a line height of the font size times the line spacing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextGenerator
    {
        private readonly List<UILineInfo> _lines = new List<UILineInfo>();

        public int lineCount { get { return _lines.Count; } }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            _lines.Clear();
            float advance = Advance(settings);
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0;
            int start = 0;
            float width = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n')
                {
                    AddLine(start);
                    start = i + 1;
                    width = 0;
                    continue;
                }
                if (wrap && i > start && width + advance > settings.generationExtents.x)
                {
                    int space = str.LastIndexOf(' ', i - 1, i - start);
                    int next = space >= start ? space + 1 : i;
                    AddLine(start);
                    start = next;
                    width = (i - next) * advance;
                }
                width += advance;
            }
            AddLine(start);
            return true;
        }

        public UILineInfo[] GetLinesArray()
        {
            return _lines.ToArray();
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in (str ?? "").Split('\n'))
                longest = Mathf.Max(longest, line.Length);
            return longest * Advance(settings);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            Populate(str, settings);
            return lineCount * LineHeight(settings);
        }

        private void AddLine(int start)
        {
            _lines.Add(new UILineInfo { startCharIdx = start });
        }

        private static float Advance(TextGenerationSettings settings)
        {
            return (settings.fontSize > 0 ? settings.fontSize : 14) * 0.5f;
        }

        private static float LineHeight(TextGenerationSettings settings)
        {
            return (settings.fontSize > 0 ? settings.fontSize : 14) * (settings.lineSpacing > 0 ? settings.lineSpacing : 1f);
        }
    }
}
