/// <summary>
/// Holds one key, active, numbered 0.
/// </summary>
public enum KeyObjectNameConfigEnum
{
    active
}
