/// <summary>
/// Holds one value, langConf, numbered 0.
/// </summary>
public enum LangConfEnumsFileEnum
{
    langConf
}
