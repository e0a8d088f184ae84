using UnityEngine;

/// <summary>
/// Finds the grid corners where pieces of one type meet and tells what decoration a corner needs.
/// A corner is the meeting point of four cells; its id has a bit for each of them that holds the
/// piece (1 upper left, 2 upper right, 4 lower left, 8 lower right), 0 when none does.
/// </summary>
public class CornerItemChecker
{
    protected GridModel _grid;

    public CornerItemChecker(GridModel grid)
    {
        _grid = grid;
    }

    public virtual ElementType BundleType()
    {
        return ElementType.None;
    }

    public virtual bool VerifyCornerItem(int row, int col)
    {
        CellModel cell = _grid.GetActiveCellAt(row, col);
        return cell != null && cell.HasElement() && cell.element.type == BundleType();
    }

    public virtual GameObject CreateCornerItem(int id)
    {
        return null;
    }

    /// <summary>
    /// The id of the corner at the lower left of cell (row, col).
    /// </summary>
    public int GetCornerId(int row, int col)
    {
        int id = 0;
        if (VerifyCornerItem(row, col - 1))
        {
            id |= 1;
        }
        if (VerifyCornerItem(row, col))
        {
            id |= 2;
        }
        if (VerifyCornerItem(row - 1, col - 1))
        {
            id |= 4;
        }
        if (VerifyCornerItem(row - 1, col))
        {
            id |= 8;
        }
        return id;
    }
}
