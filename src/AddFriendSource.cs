/// <summary>
/// Where a friend request was made, for tracking.
/// </summary>
public enum AddFriendSource
{
    RandomVisitAddButton
}
