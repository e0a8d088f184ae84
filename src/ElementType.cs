/*
 * Serializable element kinds: None through Table take 0 to 30 in declared order, and the rest
 * carry fixed numbers from 99 up.
 */
using System;

[Serializable]
public enum ElementType
{
    None,
    Jelly,
    Bomb,
    CupCake,
    Waffle,
    HoneyJar,
    MusicNote,
    JamJar,
    PopcornBucket,
    BubbleNozzle,
    CottonCandy,
    Button,
    WaterPot,
    Treasure,
    Lock,
    PowerSupply,
    Lampe,
    Book,
    AntiqueBox,
    CottonCandyCreator,
    AddStep,
    Stone,
    ColorCopier,
    Climber,
    EndlessWell,
    Alternater,
    Mushroom,
    MiceBox,
    Clock,
    Umbrella,
    Table,

    /// <summary>
    /// Fixed numbers here do not move when members are added after Table; 100, 103, 104 and 107 to
    /// 109 stay unnamed.
    /// </summary>
    FireWork = 99,
    Gift = 101,
    Fish = 102,
    FlyMob = 105,
    Mob = 106,
    Fairy = 110,
    Lollipop = 111,
    FairyDestination = 112
}
