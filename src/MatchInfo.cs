using System.Collections.Generic;

/// <summary>
/// One match on the board: the cells it clears and, when its shape forms a special piece, that
/// piece (complex) and the cell it is born in (complexFixedCell).
/// </summary>
public class MatchInfo
{
    public List<CellModel> matchCells = new List<CellModel>();

    public ElementModel complex;

    public CellModel complexFixedCell;

    public override string ToString()
    {
        string cells = string.Empty;
        for (int i = 0; i < matchCells.Count; i++)
        {
            cells += matchCells[i].pos;
        }
        string born = complex == null ? "none" : complex.name + complexFixedCell.pos;
        return string.Format("[MatchInfo: cells={0}, complex={1}]", cells, born);
    }
}
