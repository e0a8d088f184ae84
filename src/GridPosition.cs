using System;

/// <summary>
/// A cell's row and column. Row 0 is the bottom row and column 0 the left column; two positions
/// with the same row and column are equal.
/// </summary>
[Serializable]
public struct GridPosition : IEquatable<GridPosition>
{
    public int row;

    public int col;

    public GridPosition(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public bool Equals(GridPosition other)
    {
        return row == other.row && col == other.col;
    }

    public override bool Equals(object obj)
    {
        return obj is GridPosition && Equals((GridPosition)obj);
    }

    public override int GetHashCode()
    {
        return row * 1000 + col;
    }

    public static bool operator ==(GridPosition a, GridPosition b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(GridPosition a, GridPosition b)
    {
        return !a.Equals(b);
    }

    public override string ToString()
    {
        return "(" + row + "," + col + ")";
    }
}
