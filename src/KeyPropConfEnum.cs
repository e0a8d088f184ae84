/// <summary>
/// Five keys numbered 0 to 4, from id to initNum.
/// </summary>
public enum KeyPropConfEnum
{
    id,
    unlockLv,
    price,
    priceType,
    initNum
}
