/// <summary>
/// Two values, Energy as 0 and PropBuy as 1.
/// </summary>
public enum LevelStartGotoType
{
    Energy,
    PropBuy
}
