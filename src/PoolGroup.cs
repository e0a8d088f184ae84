/// <summary>
/// Groups sit on multiples of 10, and each hp variant adds its hp to its base, e.g. Pretzel_hp3 is
/// 30 plus 3, so 33.
/// </summary>
public enum PoolGroup
{
    Default = 0,
    MiceBox = 10,
    MiceBox_hp1 = 11,
    MiceBox_hp2 = 12,
    MiceBox_hp3 = 13,
    MiceBox_hp4 = 14,
    Book = 20,
    Pretzel = 30,
    Pretzel_hp1 = 31,
    Pretzel_hp2 = 32,
    Pretzel_hp3 = 33,
    Pretzel_hp4 = 34,
    Pretzel_hp5 = 35,
    Ice = 40,
    Addition = 50,
    Cake = 60,
    Invelop = 70,
    AntiqueBox = 80,
    Stone = 90,
    CottonCandy = 100,
    ColorCopier = 110,
    FireWork = 120,
    MagicMirror = 130
}
