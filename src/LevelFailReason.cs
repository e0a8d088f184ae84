/// <summary>
/// None is 0; OutOfMoves is 1 and ClockTimeUp is 2.
/// </summary>
public enum LevelFailReason
{
    None,
    OutOfMoves,
    ClockTimeUp
}
