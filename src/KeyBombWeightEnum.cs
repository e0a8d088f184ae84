/// <summary>
/// Two keys, value as 0 and id as 1.
/// </summary>
public enum KeyBombWeightEnum
{
    value,
    id
}
