/// <summary>
/// What the player spent coins on, as the tracking events report it.
/// </summary>
public enum UseCashSourceType
{
    AddFiveMoves,
    BuildingSpeedUp,
    ChangeSkin,
    Cheat,
    EnergyBuy,
    PropBuy
}
