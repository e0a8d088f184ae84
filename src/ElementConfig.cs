using QuabeRex.Utils;

/// <summary>
/// A board piece as the level data gives it. Keys that are missing read as the defaults the level
/// editor leaves out: sub-type 0, no colour, hp 1, spans of 1, no target colour or number and
/// colour group 0. Trigger pieces keep their stored hp of 100 plus the countdown; ElementModel
/// reads it that way.
/// </summary>
public class ElementConfig
{
    public ElementType type;

    public int subType;

    public ElementColor color;

    public int hp = 1;

    public int rowSpan = 1;

    public int colSpan = 1;

    public ElementColor targetColor;

    public int targetNum;

    public int colorGroupId;

    public ElementConfig()
    {
    }

    public ElementConfig(MTJSONObject json)
    {
        type = (ElementType)json.GetInt("type");
        subType = json.GetInt("subType", 0);
        color = (ElementColor)json.GetInt("color", 0);
        hp = json.GetInt("hp", 1);
        rowSpan = json.GetInt("rowSpan", 1);
        colSpan = json.GetInt("colSpan", 1);
        targetColor = (ElementColor)json.GetInt("targetColor", 0);
        targetNum = json.GetInt("targetNum", 0);
        colorGroupId = json.GetInt("colorGroupId", 0);
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        if (subType != 0)
        {
            json.Add("subType", subType);
        }
        if (color != ElementColor.None)
        {
            json.Add("color", (int)color);
        }
        if (hp != 1)
        {
            json.Add("hp", hp);
        }
        if (rowSpan != 1)
        {
            json.Add("rowSpan", rowSpan);
        }
        if (colSpan != 1)
        {
            json.Add("colSpan", colSpan);
        }
        if (targetColor != ElementColor.None)
        {
            json.Add("targetColor", (int)targetColor);
            json.Add("targetNum", targetNum);
        }
        if (colorGroupId != 0)
        {
            json.Add("colorGroupId", colorGroupId);
        }
        return json;
    }
}
