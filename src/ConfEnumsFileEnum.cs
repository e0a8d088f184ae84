/// <summary>
/// Seven named values, numbered 0 to 6 in order, from CommonConf to PropPay.
/// </summary>
public enum ConfEnumsFileEnum
{
    CommonConf,
    PropConf,
    StartPropConf,
    ElimConf,
    LevelReward,
    LevelSupply,
    PropPay
}
