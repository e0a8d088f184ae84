/// <summary>
/// Four keys, Id 0 through AddBooster 3, in declared order.
/// </summary>
public enum KeyAddMovesEnum
{
    Id,
    Cost,
    AddMove,
    AddBooster
}
