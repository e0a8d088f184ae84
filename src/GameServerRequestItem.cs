using System;
using QuabeRex.Utils;

/// <summary>
/// A request on its way to the game server and the callback that gets the reply: the server's ret
/// (0 is success, 1 when nothing came back) and the reply's other fields.
/// </summary>
[Serializable]
public class GameServerRequestItem
{
    public GameServerRequestBaseItem baseItem;

    [NonSerialized]
    public Action<int, GameServerRequestItem, MTJSONObject> callBack;

    public GameServerRequestItem(GameServerRequestBaseItem baseItem)
    {
        this.baseItem = baseItem;
    }

    /// <summary>
    /// The body that is posted and signed: {"cmd": the command's name, "data": the request's JSON}.
    /// </summary>
    public string GetMessage()
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("cmd", baseItem.cmd.ToString());
        message.Add("data", MTJSON.Deserialize(baseItem.data, true));
        return message.ToString();
    }
}
