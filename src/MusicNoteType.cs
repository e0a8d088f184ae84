/// <summary>
/// None 0, SixteenthNote 1, EighthNote 2 and GClef 3.
/// </summary>
public enum MusicNoteType
{
    None,
    SixteenthNote,
    EighthNote,
    GClef
}
