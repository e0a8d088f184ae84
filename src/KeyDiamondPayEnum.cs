/// <summary>
/// Eleven keys numbered 0 to 10, from num to iapKey.
/// </summary>
public enum KeyDiamondPayEnum
{
    num,
    order,
    SaleType,
    PriceLevel,
    ComeOutCoins,
    DurationTime,
    IntervalTime,
    DiscountRate,
    icon,
    special,
    iapKey
}
