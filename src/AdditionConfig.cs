using QuabeRex.Utils;

/// <summary>
/// A cell's addition as the level data gives it: "type" and "hp" (default 1), the keys the level
/// editor writes.
/// </summary>
public class AdditionConfig
{
    public AdditionType type;

    public int hp = 1;

    public AdditionConfig(MTJSONObject json)
    {
        type = (AdditionType)json.GetInt("type");
        hp = json.GetInt("hp", 1);
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        if (hp != 1)
        {
            json.Add("hp", hp);
        }
        return json;
    }
}
