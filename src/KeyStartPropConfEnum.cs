/// <summary>
/// The same five names and numbers as KeyPropConfEnum, id 0 through initNum 4.
/// </summary>
public enum KeyStartPropConfEnum
{
    id,
    unlockLv,
    price,
    priceType,
    initNum
}
