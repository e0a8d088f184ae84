/// <summary>
/// Where the player got coins, props, energy or a skin, as the tracking events report it.
/// </summary>
public enum TrackGotSource
{
    none,
    AddMoves,
    Cheat,
    Cutscene,
    DailyBonus,
    Edit,
    FacebookAccept,
    FacebookConnect,
    IAP,
    LevelEndBonus,
    LevelReward,
    MailLocal,
    MailMt,
    MailSend,
    OffLine,
    OnLine,
    PassLevel,
    PropBuyBox,
    Recharge,
    TaskCompleteGift,
    TaskUpdate,
    VideoAds,
    Visit
}
