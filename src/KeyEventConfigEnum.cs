/// <summary>
/// Holds one key, conditions, numbered 0.
/// </summary>
public enum KeyEventConfigEnum
{
    conditions
}
