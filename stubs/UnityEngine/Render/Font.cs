// Stand-in for Unity's Font: a named font asset; no glyphs.
namespace UnityEngine
{
    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font { name = fontname };
        }
    }
}
