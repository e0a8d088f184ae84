using QuabeRex.Utils;

/// <summary>
/// An obstacle over a cell's piece, as the level data gives it: "type", "hp" (default 1) and
/// "color" (default none).
/// </summary>
public class ObstacleConfig
{
    public ObstacleType type;

    public int hp = 1;

    public ElementColor color;

    public ObstacleConfig(MTJSONObject json)
    {
        type = (ObstacleType)json.GetInt("type");
        hp = json.GetInt("hp", 1);
        color = (ElementColor)json.GetInt("color", 0);
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        if (hp != 1)
        {
            json.Add("hp", hp);
        }
        if (color != ElementColor.None)
        {
            json.Add("color", (int)color);
        }
        return json;
    }
}
