/// <summary>
/// A message from a friend: who sent it (id), what it asks of the user (actionType), the item it is
/// about (type, a system id such as "Energy-None") and when it was sent (time, UTC seconds).
/// </summary>
public class MessageInfo
{
    public string id;
    public FriendActionType actionType;
    public string type;
    public int time;

    public MessageInfo(string id, FriendActionType actionType, string type, int time)
    {
        this.id = id;
        this.actionType = actionType;
        this.type = type;
        this.time = time;
    }
}
