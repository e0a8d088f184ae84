/// <summary>
/// Jam is set to 7, leaving 6 unnamed after OutElement 5.
/// </summary>
public enum ItemType
{
    None,
    Collection,
    Addition,
    Element,
    Obstacle,
    OutElement,
    Jam = 7
}
