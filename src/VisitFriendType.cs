/// <summary>
/// Whose home a visit shows: a user the server picked (ServerRandom), one made up on the device
/// (LocalRandom), a game friend (DefaultFriend) or a Facebook friend (FacebookFriend).
/// </summary>
public enum VisitFriendType
{
    ServerRandom,
    LocalRandom,
    DefaultFriend,
    FacebookFriend
}
