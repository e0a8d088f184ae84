/// <summary>
/// None is 0 and the default; Send, Accept and Ask are 1 to 3.
/// </summary>
public enum FriendActionType
{
    None,
    Send,
    Accept,
    Ask
}
