using System;

/// <summary>
/// A block of cells from (minRow, minCol) spanning rowSpan rows and colSpan columns. Ranges with
/// the same corner and spans are equal.
/// </summary>
public class GridRange
{
    public int minRow;

    public int minCol;

    public int rowSpan;

    public int colSpan;

    public GridRange(int row, int col, int rowSpan, int colSpan)
    {
        minRow = row;
        minCol = col;
        this.rowSpan = rowSpan;
        this.colSpan = colSpan;
    }

    public int maxRow
    {
        get { return minRow + rowSpan - 1; }
    }

    public int maxCol
    {
        get { return minCol + colSpan - 1; }
    }

    public bool Contains(int row, int col)
    {
        return row >= minRow && row <= maxRow && col >= minCol && col <= maxCol;
    }

    public bool Contains(GridPosition pos)
    {
        return Contains(pos.row, pos.col);
    }

    /// <summary>
    /// True when every cell of the other range lies in this one.
    /// </summary>
    public bool Contains(GridRange other)
    {
        return other.minRow >= minRow && other.maxRow <= maxRow && other.minCol >= minCol && other.maxCol <= maxCol;
    }

    /// <summary>
    /// The cells both ranges hold; the spans are 0 when they do not overlap.
    /// </summary>
    public GridRange intersection(GridRange other)
    {
        int row = Math.Max(minRow, other.minRow);
        int col = Math.Max(minCol, other.minCol);
        int rows = Math.Max(0, Math.Min(maxRow, other.maxRow) - row + 1);
        int cols = Math.Max(0, Math.Min(maxCol, other.maxCol) - col + 1);
        return new GridRange(row, col, rows, cols);
    }

    public override bool Equals(object obj)
    {
        GridRange other = obj as GridRange;
        return other != null && other.minRow == minRow && other.minCol == minCol && other.rowSpan == rowSpan && other.colSpan == colSpan;
    }

    public override int GetHashCode()
    {
        return ((minRow * 31 + minCol) * 31 + rowSpan) * 31 + colSpan;
    }

    public static bool operator ==(GridRange a, GridRange b)
    {
        if (ReferenceEquals(a, b))
        {
            return true;
        }
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return false;
        }
        return a.Equals(b);
    }

    public static bool operator !=(GridRange a, GridRange b)
    {
        return !(a == b);
    }

    public override string ToString()
    {
        return "[" + minRow + "," + minCol + " " + rowSpan + "x" + colSpan + "]";
    }
}
