/// <summary>
/// Two choices, Diamond as 0 and AskFriend as 1.
/// </summary>
public enum EnergyBoxGotoType
{
    Diamond,
    AskFriend
}
