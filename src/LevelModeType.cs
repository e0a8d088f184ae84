/// <summary>
/// Eight modes numbered 0 to 7, from CollectItems to FindEnvelope.
/// </summary>
public enum LevelModeType
{
    CollectItems,
    ExitMusicNote,
    SprawlJam,
    ReachLollipop,
    FindTreasure,
    FindMice,
    FindAntique,
    FindEnvelope
}
