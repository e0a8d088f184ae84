using System;
using QuabeRex.Utils;

/// <summary>
/// One of the user's friends as the server's friend list gives it: its user id, Facebook id and
/// names, the level it has reached and its avatar. The gift flags and the waiting flag are the
/// state of this session's gifts and are not saved.
/// </summary>
public class FriendModel
{
    private bool _waitingServer;

    /// <summary>
    /// Called when WaitingServer goes back to false, i.e. the server answered a gift to this friend.
    /// </summary>
    public Action waitingServerOverEvent;

    public FriendModel(UserModel user) : this(user, string.Empty)
    {
    }

    public FriendModel(UserModel user, string id)
    {
        Id = id;
        FbId = string.Empty;
        Name = string.Empty;
        FbName = string.Empty;
    }

    public string Id { get; set; }
    public string FbId { get; set; }
    public string Name { get; set; }
    public string FbName { get; set; }
    public int MaxLevel { get; set; }
    public int AvatarId { get; set; }
    public bool IsFbFriend { get; set; }
    public bool GiftSended { get; set; }
    public bool GiftAsked { get; set; }

    public bool WaitingServer
    {
        get
        {
            return _waitingServer;
        }
        set
        {
            bool wasWaiting = _waitingServer;
            _waitingServer = value;
            if (wasWaiting && !value && waitingServerOverEvent != null)
            {
                waitingServerOverEvent();
            }
        }
    }

    /// <summary>
    /// The Facebook name when there is one, otherwise the name in the game.
    /// </summary>
    public string AutomaticName
    {
        get
        {
            return string.IsNullOrEmpty(FbName) ? Name : FbName;
        }
    }

    /// <summary>
    /// A Facebook friend is of type Facebook, any other friend of type MM; friendType may combine
    /// both (All).
    /// </summary>
    public bool isFriendType(FriendType friendType)
    {
        FriendType type = IsFbFriend ? FriendType.Facebook : FriendType.MM;
        return (type & friendType) != 0;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("uid", Id);
        json.Set("fbId", FbId);
        json.Set("name", Name);
        json.Set("fbName", FbName);
        json.Set("level", MaxLevel);
        json.Set("avatarId", AvatarId);
        json.Set("isFbFriend", IsFbFriend);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        Id = json.GetString("uid", Id);
        FbId = json.GetString("fbId", FbId);
        Name = json.GetString("name", Name);
        FbName = json.GetString("fbName", FbName);
        MaxLevel = json.GetInt("level", MaxLevel);
        AvatarId = json.GetInt("avatarId", AvatarId);
        IsFbFriend = json.GetBool("isFbFriend", IsFbFriend);
    }
}
