/// <summary>
/// Starts at StartProp 1, so 0 is unnamed; Skin is 7.
/// </summary>
public enum SysteItemType
{
    StartProp = 1,
    Prop,
    Energy,
    UnlimitEnergy,
    Diamond,
    Star,
    Skin
}
