/// <summary>
/// None is 0; DailyBonus 1, Gift 2 and BonusGift 3.
/// </summary>
public enum RewardBoxSourceType
{
    None,
    DailyBonus,
    Gift,
    BonusGift
}
