/// <summary>
/// Whether a cell takes a falling piece: Allowable takes one, Waiting has one on its way, and
/// Forbidden holds a piece already.
/// </summary>
public enum CellReceiveMode
{
    Allowable,
    Waiting,
    Forbidden
}
