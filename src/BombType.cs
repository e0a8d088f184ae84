/// <summary>
/// The bomb sub-type of a Bomb or Fish element. BigBomb2x2 is 8, as the level data and
/// GameConfig.GetMaxHP have it; Cross is 6, as the square start prop places it.
/// </summary>
public enum BombType
{
    None,
    Horizontal,
    Vertical,
    Square,
    Color,
    Dye,
    Cross,
    Area3x3,
    BigBomb2x2,
    Layer5x5
}
