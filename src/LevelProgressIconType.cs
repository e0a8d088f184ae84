/// <summary>
/// Undefined is 0 and Unknown is 11; the icons with a 2 suffix take 7 to 10.
/// </summary>
public enum LevelProgressIconType
{
    Undefined,
    Bear,
    Compote,
    Cup,
    MusicBox,
    Sofa,
    Vase,
    Compote2,
    Cup2,
    Sofa2,
    Vase2,
    Unknown
}
