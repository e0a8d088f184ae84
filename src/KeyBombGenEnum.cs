/// <summary>
/// Holds one key, value, which is 0 and so the default.
/// </summary>
public enum KeyBombGenEnum
{
    value
}
