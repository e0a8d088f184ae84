/// <summary>
/// Five keys numbered 0 to 4, from value to unlimitedLifeDruation.
/// </summary>
public enum KeyDiscountConfEnum
{
    value,
    diamondsCount,
    itemType,
    itemCount,
    unlimitedLifeDruation
}
