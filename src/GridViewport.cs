using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// The part of a board the camera shows: cameraColCount x cameraRowCount cells from (offsetY,
/// offsetX), fractional while the camera moves. start is the first cell shown and end the first
/// one past it on each axis.
/// </summary>
public class GridViewport
{
    private GridModel _grid;
    private float _offsetX;
    private float _offsetY;

    public GridViewport(GridModel grid)
    {
        _grid = grid;
    }

    public float offsetX
    {
        get { return _offsetX; }
    }

    public float offsetY
    {
        get { return _offsetY; }
    }

    public void SetOffset(float x, float y)
    {
        _offsetX = x;
        _offsetY = y;
    }

    public GridPosition start
    {
        get { return new GridPosition(Mathf.FloorToInt(_offsetY), Mathf.FloorToInt(_offsetX)); }
    }

    public GridPosition end
    {
        get { return new GridPosition(Mathf.CeilToInt(_offsetY + _grid.cameraRowCount), Mathf.CeilToInt(_offsetX + _grid.cameraColCount)); }
    }

    public float centerX
    {
        get { return _offsetX + (_grid.cameraColCount - 1) * 0.5f; }
    }

    public float centerY
    {
        get { return _offsetY + (_grid.cameraRowCount - 1) * 0.5f; }
    }

    public GridRange totalSize
    {
        get { return _grid.range; }
    }

    public bool IsIn(GridRange range)
    {
        GridPosition s = start;
        GridPosition e = end;
        return range.minRow >= s.row && range.maxRow < e.row && range.minCol >= s.col && range.maxCol < e.col;
    }

    /// <summary>
    /// A board cell that the camera shows.
    /// </summary>
    public bool IsCellValid(int row, int col)
    {
        GridPosition s = start;
        GridPosition e = end;
        return row >= s.row && row < e.row && col >= s.col && col < e.col && _grid.GetCellAt(row, col) != null;
    }

    /// <summary>
    /// Whether the neighbour in the direction (a corner for a diagonal) is a cell shown.
    /// </summary>
    public bool IsVisableAt(int row, int col, Vector2 direction)
    {
        return IsCellValid(row + (int)direction.y, col + (int)direction.x);
    }

    public bool HasVisableAngle(int row, int col)
    {
        return IsVisableAt(row, col, DirectionUtil.dirToV2(Direction.LeftDown))
            || IsVisableAt(row, col, DirectionUtil.dirToV2(Direction.RightDown))
            || IsVisableAt(row, col, DirectionUtil.dirToV2(Direction.LeftUp))
            || IsVisableAt(row, col, DirectionUtil.dirToV2(Direction.RightUp));
    }
}
