/// <summary>
/// Map birds; the names match the BirdsWeights config, the MapBird_{type} prefabs and the
/// Activity_Bird_{type} cutscenes, and the numbers are saved in the bonus data.
/// </summary>
public enum BirdType
{
    GraySparrow,
    BlueSparrow,
    YellowSparrow
}
