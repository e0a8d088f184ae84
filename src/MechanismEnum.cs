/// <summary>
/// Twenty values, Bubble 0 through Firework 19; there is no None member, so the default is Bubble.
/// </summary>
public enum MechanismEnum
{
    Bubble,
    BubbleNozzle,
    OutBubbleNozzle,
    Honey,
    HoneyJar,
    Waffle,
    CupCake,
    Pretzel,
    MusicNote,
    Jam,
    JamJar,
    PopcornBucket,
    IceLayer,
    Collection,
    Conveyor,
    FlyMob,
    Gift,
    Chocolate,
    DyeVat,
    Firework
}
