/// <summary>
/// Hidden pieces a level asks to find; the numbers match the collection target sub-types
/// LevelController reads (1 envelope, 3 mice, 4 antique).
/// </summary>
public enum CollectionType
{
    None,
    ToyUnicorn,
    ToyDuck,
    Mice,
    Antique
}
