// Stand-in for Unity's SystemLanguage: the languages a device can report.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish,
        ChineseSimplified, ChineseTraditional
    }
}
