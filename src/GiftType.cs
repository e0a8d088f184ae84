/// <summary>
/// None is 0; Item, Bobm and Fish follow as 1 to 3.
/// </summary>
public enum GiftType
{
    None,
    Item,
    Bobm,
    Fish
}
