/// <summary>
/// Three lowercase keys, order 0, active 1 and finish 2.
/// </summary>
public enum KeyAreaConfigEnum
{
    order,
    active,
    finish
}
