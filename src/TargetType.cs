/// <summary>
/// None is 0; Jelly 1 through Clock 19, numbered independently of ElementType.
/// </summary>
public enum TargetType
{
    None,
    Jelly,
    Bomb,
    Fish,
    Bottle,
    Waffle,
    Gift,
    BearBobble,
    Mob,
    FlyMob,
    CupCake,
    Bear,
    Mice,
    Envelope,
    Antique,
    EndlessWall,
    Button,
    Alternater,
    MusicNote,
    Clock
}
