/// <summary>
/// Three values: Targets 0, Moves 1 and Other 2.
/// </summary>
public enum TOTUR_UNMASKED_OBJECT
{
    Targets,
    Moves,
    Other
}
