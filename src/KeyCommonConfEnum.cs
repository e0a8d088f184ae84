/// <summary>
/// Holds one key, value, numbered 0.
/// </summary>
public enum KeyCommonConfEnum
{
    value
}
