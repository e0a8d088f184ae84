using System.Collections.Generic;

/// <summary>
/// For each kind of piece: how many are on the board, how many were dropped this round and how
/// many in the whole level. Every registered kind has an entry in each table.
/// </summary>
public class ItemGenerateCounter
{
    public Dictionary<ElementPrototype, int> countsOnBoard = new Dictionary<ElementPrototype, int>();

    public Dictionary<ElementPrototype, int> roundGeneCount = new Dictionary<ElementPrototype, int>();

    public Dictionary<ElementPrototype, int> totalGeneCount = new Dictionary<ElementPrototype, int>();

    public void Register(ElementPrototype ep)
    {
        if (!countsOnBoard.ContainsKey(ep))
        {
            countsOnBoard[ep] = 0;
            roundGeneCount[ep] = 0;
            totalGeneCount[ep] = 0;
        }
    }

    public void ResetRound()
    {
        List<ElementPrototype> keys = new List<ElementPrototype>(roundGeneCount.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            roundGeneCount[keys[i]] = 0;
        }
    }

    /// <summary>
    /// Recounts the pieces of every kind on the board; a piece covering several cells counts once.
    /// </summary>
    public void CountBoard(GridModel grid)
    {
        List<ElementPrototype> keys = new List<ElementPrototype>(countsOnBoard.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            countsOnBoard[keys[i]] = 0;
        }
        for (int row = 0; row < grid.rowSpan; row++)
        {
            for (int col = 0; col < grid.colSpan; col++)
            {
                CellModel cell = grid.GetCellAt(row, col);
                if (cell == null || cell.element == null || cell.element.row != row || cell.element.col != col)
                {
                    continue;
                }
                for (int i = 0; i < keys.Count; i++)
                {
                    if (keys[i].Matches(cell.element))
                    {
                        countsOnBoard[keys[i]]++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts a dropped piece for its kind and the kind it counts towards.
    /// </summary>
    public void CountGenerated(ElementPrototype ep)
    {
        Count(ep);
        if (ep.CountedEp != null)
        {
            Count(ep.CountedEp);
        }
    }

    private void Count(ElementPrototype ep)
    {
        Register(ep);
        countsOnBoard[ep]++;
        roundGeneCount[ep]++;
        totalGeneCount[ep]++;
    }
}
