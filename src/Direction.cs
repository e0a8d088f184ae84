/// <summary>
/// A side or corner of a cell. The four sides are single bits and a corner is the sum of its two
/// sides, so road pieces can be told apart by the sum of their entry and exit sides.
/// </summary>
public enum Direction
{
    None = 0,
    Left = 2,
    Right = 4,
    Up = 8,
    LeftUp = 10,
    RightUp = 12,
    Down = 16,
    LeftDown = 18,
    RightDown = 20
}
