/// <summary>
/// A layer on a cell under or without its piece; the number is the target sub-type in level data.
/// </summary>
public enum AdditionType
{
    None,
    Tiles,
    IceLayer,
    Honey,
    Cloud
}
