using QuabeRex.Utils;

/// <summary>
/// A rug under a cell that dyes the piece on it its "color".
/// </summary>
public class DyeRug
{
    public ElementColor color;

    private GridPosition _pos;

    public DyeRug(MTJSONObject conf)
    {
        color = (ElementColor)conf.GetInt("color");
    }

    public GridPosition pos
    {
        get { return _pos; }
    }

    public void SetPosition(int row, int col)
    {
        _pos = new GridPosition(row, col);
    }
}
