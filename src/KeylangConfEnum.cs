/// <summary>
/// Ten two-letter language codes numbered 0 to 9, with en first and zh last.
/// </summary>
public enum KeylangConfEnum
{
    en,
    fr,
    es,
    ja,
    ko,
    pt,
    ru,
    de,
    it,
    zh
}
