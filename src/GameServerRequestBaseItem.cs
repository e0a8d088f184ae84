using System;

/// <summary>
/// One request to the game server: its command and its data (JSON text). Kept as it is in the
/// offline queue, which GameServerHelper writes with BinaryFormatter, so it holds only plain fields.
/// </summary>
[Serializable]
public class GameServerRequestBaseItem
{
    public GameServerRequestCmd cmd;
    public string data;

    public GameServerRequestBaseItem(GameServerRequestCmd cmd, string data)
    {
        this.cmd = cmd;
        this.data = data;
    }
}
