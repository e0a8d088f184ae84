using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The camera points of a board, read from its "camera": "points" in the order the camera visits
/// them, "scroll" for a board the camera scrolls along, and "rows"/"cols" for the size of the view.
/// At the start the camera shows the first point and, when there are several, previews the rest.
/// The camera moves on to the next point once the targets on screen are done.
/// </summary>
public class GridCameraInfo
{
    private GridCameraPointConfig[] _points;

    private int _index;

    private bool _isScrollType;

    public int rowCount;

    public int colCount;

    public GridCameraInfo(MTJSONObject json, int rowSpan, int colSpan)
    {
        List<GridCameraPointConfig> points = new List<GridCameraPointConfig>();
        rowCount = rowSpan;
        colCount = colSpan;
        if (json != null)
        {
            MTJSONObject list = json["points"];
            if (list != null && list.list != null)
            {
                for (int i = 0; i < list.list.Count; i++)
                {
                    points.Add(new GridCameraPointConfig(list.list[i].dict));
                }
            }
            _isScrollType = json.GetBool("scroll");
            rowCount = json.GetInt("rows", rowSpan);
            colCount = json.GetInt("cols", colSpan);
        }
        _points = points.ToArray();
    }

    public bool IsScrollType
    {
        get { return _isScrollType; }
    }

    public bool HasPreview
    {
        get { return _points.Length > 1; }
    }

    public GridCameraPointConfig[] cameraSequenceLevelBegin
    {
        get { return _points; }
    }

    public GridCameraPointConfig curCameraTarget
    {
        get { return _index < _points.Length ? _points[_index] : null; }
    }

    /// <summary>
    /// The next point once the targets inside the board's active range are done, or null when
    /// there is no further point or the targets there remain.
    /// </summary>
    public GridCameraPointConfig GetNextSegment(GridModel grid)
    {
        if (_index + 1 >= _points.Length)
        {
            return null;
        }
        if (!LevelController.Current.TargetCompeleteInRange(grid.activeRange))
        {
            return null;
        }
        _index++;
        return _points[_index];
    }
}
