/// <summary>
/// Twelve values numbered 0 to 11, from TaskConfig to CharactorMoveAnimConfig.
/// </summary>
public enum MapConfEnumsFileEnum
{
    TaskConfig,
    EventConfig,
    AreaConfig,
    ObjectConfig,
    SkinConfig,
    SkinGroupConfig,
    TalkConfig,
    MapPointConfig,
    Closeup,
    ClickFeedbackConfig,
    ObjectNameConfig,
    CharactorMoveAnimConfig
}
