/// <summary>
/// None is 0; Pretzel 1 through IceBlock 5.
/// </summary>
public enum ObstacleType
{
    None,
    Pretzel,
    Bubble,
    Chain,
    Container,
    IceBlock
}
