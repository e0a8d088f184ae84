/// <summary>
/// Three keys: index 0, star 1 and awards 2.
/// </summary>
public enum KeyGiftListEnum
{
    index,
    star,
    awards
}
