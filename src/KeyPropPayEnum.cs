/// <summary>
/// Five keys: key 0, id 1, type 2, num 3 and price 4.
/// </summary>
public enum KeyPropPayEnum
{
    key,
    id,
    type,
    num,
    price
}
