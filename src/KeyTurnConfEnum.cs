/// <summary>
/// Holds one key, order, numbered 0.
/// </summary>
public enum KeyTurnConfEnum
{
    order
}
