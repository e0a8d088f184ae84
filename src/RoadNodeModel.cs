using QuabeRex.Utils;

/// <summary>
/// A piece of the fairy's road on a cell, read from the cell's "roadNode": "type" (a
/// RoadNodeType), and the sides the road comes in by ("entry") and leaves by ("exit").
/// </summary>
public class RoadNodeModel
{
    public enum RoadNodeType
    {
        Normal,
        Head,
        CheckPointHead,
        CheckPointTail,
        Destination
    }

    public RoadNodeType roadNodeType;

    public Direction entrySide;

    public Direction exitSide;

    private int _row;

    private int _col;

    private string _name;

    public RoadNodeModel(MTJSONObject conf, int cameraMoveToId)
    {
        roadNodeType = (RoadNodeType)conf.GetInt("type");
        entrySide = (Direction)conf.GetInt("entry");
        exitSide = (Direction)conf.GetInt("exit");
    }

    public int row
    {
        get { return _row; }
    }

    public int col
    {
        get { return _col; }
    }

    public string name
    {
        get { return _name; }
    }

    public void SetPosition(int row, int col)
    {
        _row = row;
        _col = col;
        _name = "RoadNode_" + row + "_" + col;
    }
}
