/// <summary>
/// None is 0; AddFiveStep 1 through GiftBox 7.
/// </summary>
public enum PaySourceVia
{
    None,
    AddFiveStep,
    BuyPropItem,
    EnergyBox,
    UserBar,
    SpeedUp,
    BuySkin,
    GiftBox
}
