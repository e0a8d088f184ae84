using QuabeRex.Utils;

/// <summary>
/// A hidden collection whose lower-left cell holds it in the level data, with the keys the level
/// editor writes: "type", "rowSpan", "colSpan", "direction" and "occurrence" (0 possible, 1 always,
/// 2 never).
/// </summary>
public class CollectionConfig
{
    public const int OCCURRENCE_POSSIBLE = 0;
    public const int OCCURRENCE_INEVITABLE = 1;
    public const int OCCURRENCE_IMPOSSIBLE = 2;

    public CollectionType type;

    public int row;

    public int col;

    public int rowSpan = 1;

    public int colSpan = 1;

    public Direction direction;

    public int occurrence;

    public CollectionConfig(int row, int col, MTJSONObject json)
    {
        this.row = row;
        this.col = col;
        type = (CollectionType)json.GetInt("type");
        rowSpan = json.GetInt("rowSpan", 1);
        colSpan = json.GetInt("colSpan", 1);
        direction = (Direction)json.GetInt("direction");
        occurrence = json.GetInt("occurrence");
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        json.Add("rowSpan", rowSpan);
        json.Add("colSpan", colSpan);
        json.Add("direction", (int)direction);
        json.Add("occurrence", occurrence);
        return json;
    }
}
