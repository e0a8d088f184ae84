public enum FriendType
{
    /// <summary>
    /// Handbook and NotFBFriends alias MM at 4, and All is Facebook plus MM, 6.
    /// </summary>
    Facebook = 0x2,
    MM = 0x4,
    Handbook = MM,
    NotFBFriends = MM,
    All = 0x6
}
