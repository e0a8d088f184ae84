/// <summary>
/// Three values: PassLevelReward 0, BombReward 1 and BombGenOrder 2.
/// </summary>
public enum LevelRewardEnum
{
    PassLevelReward,
    BombReward,
    BombGenOrder
}
