/// <summary>
/// Three keys: skinIds 0, index 1 and mutex 2.
/// </summary>
public enum KeySkinGroupConfigEnum
{
    skinIds,
    index,
    mutex
}
