/// <summary>
/// None is 0 and Count is 4, one past ColorBomb at 3.
/// </summary>
public enum StartPropType
{
    None,
    Stripe,
    Square,
    ColorBomb,
    Count
}
