/*
 * Finds matches by growing runs of joinable cells through a seed cell in both directions, then
 * choosing from their shape a special piece and the cell it is born in. GetMatchAt tests one piece
 * as if it stood at a given position. GetCollapseMatchInfos scans a range row by row, using each
 * cell's matched flag as a mark that it clears again before returning. Shuffle redeals pieces and
 * keeps a dealing only if GetCollapseMatchInfos finds nothing and the engine finds a swap. Which
 * shapes count, and which bombs they form, depend on the CommonConfig switches and
 * GameConfig.MATCH_FOURSQUARE.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Finds the matches on a board and the special piece each forms, with the shapes CommonConfig
/// switches on: a line of 3 (h3/v3) clears; a line of 4 (h4/v4) forms a striped bomb along it, a
/// line of 5 or more (h5/v5, h6/v6) a colour bomb; two lines crossing at both their ends (L33) or
/// at the end of one (T33) form a square bomb, crossing where one line is 4 long (L34) or in the
/// middle of both (C33) a cross bomb; a 2x2 block (S22, GameConfig.MATCH_FOURSQUARE) forms a fish.
/// </summary>
public class Matcher
{
    /// <summary>
    /// How many random dealings Shuffle tries before it gives up and puts the board back.
    /// </summary>
    private const int SHUFFLE_TRIES = 100;

    /// <summary>
    /// The match the piece of cell makes when it stands at pos, or null. Its special piece is born
    /// at pos when that cell can hold one.
    /// </summary>
    public MatchInfo GetMatchAt(GridModel grid, CellModel cell, GridPosition pos)
    {
        // A null cell, or one that can't match or isn't cleared by matches, never starts a match.
        // Passing true lets the seed's cell hold the special piece.
        if (cell == null || !cell.matchable || !cell.isElimByMatch)
        {
            return null;
        }
        return Evaluate(grid, cell, pos, true);
    }

    /// <summary>
    /// Every match standing in range, each cell in at most one, or null when there is none.
    /// </summary>
    public List<MatchInfo> GetCollapseMatchInfos(GridModel grid, GridRange range)
    {
        List<MatchInfo> results = null;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = grid.GetActiveCellAt(row, col);
                // A cell already taken by an earlier match in this scan is not used as a seed, so
                // each match is found from its first cell in row-major order.
                if (cell == null || cell.matched || !cell.matchable || !cell.isElimByMatch)
                {
                    continue;
                }
                MatchInfo info = Evaluate(grid, cell, cell.pos, false);
                if (info == null)
                {
                    continue;
                }
                for (int i = 0; i < info.matchCells.Count; i++)
                {
                    // The matched flag only marks cells for the rest of this scan.
                    info.matchCells[i].matched = true;
                }
                if (results == null)
                {
                    results = new List<MatchInfo>();
                }
                results.Add(info);
            }
        }
        if (results != null)
        {
            // Every mark is cleared before returning, so cell.matched is false again for the next
            // scan. Shuffle calls this once per try and relies on that.
            for (int i = 0; i < results.Count; i++)
            {
                for (int j = 0; j < results[i].matchCells.Count; j++)
                {
                    results[i].matchCells[j].matched = false;
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Deals the plain pieces of the active range out again until the board has no match and at
    /// least one swap. resultCells are the cells whose piece changed; on failure the board is put
    /// back and false returned.
    /// </summary>
    public bool Shuffle(GridModel grid, out List<CellModel> resultCells)
    {
        resultCells = new List<CellModel>();
        List<CellModel> cells = new List<CellModel>();
        List<ElementModel> elements = new List<ElementModel>();
        GridRange range = grid.activeRange;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = grid.GetActiveCellAt(row, col);
                if (cell != null && cell.available && cell.CanShuffle() && cell.HasStableElement())
                {
                    cells.Add(cell);
                    elements.Add(cell.element);
                }
            }
        }
        // With fewer than two movable pieces no dealing can change anything, so it fails at once
        // and resultCells stays empty.
        if (cells.Count < 2)
        {
            return false;
        }
        // Keeps the starting order, so changed cells can be found and the board put back on
        // failure.
        List<ElementModel> original = new List<ElementModel>(elements);
        for (int i = 0; i < SHUFFLE_TRIES; i++)
        {
            // The list is shuffled in place, so each try starts from the previous try's order, not
            // the original one.
            elements.RandomShuffle();
            Deal(cells, elements);
            // A dealing is kept only when nothing matches at once and the engine finds at least
            // one swappable pair.
            if (GetCollapseMatchInfos(grid, range) == null && Engine.Instance.GetRandomSwapablePairs(grid, range) != null)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    // A cell is reported only if its piece differs from the starting one, compared
                    // by reference.
                    if (elements[j] != original[j])
                    {
                        resultCells.Add(cells[j]);
                    }
                }
                return true;
            }
        }
        // Every try failed, so each shuffled cell gets its original piece back.
        Deal(cells, original);
        return false;
    }

    private static void Deal(List<CellModel> cells, List<ElementModel> elements)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            // The piece's own position is set after the cell takes it, so the cell and the piece
            // agree.
            cells[i].ReplaceElement(elements[i]);
            elements[i].SetPosition(cells[i].row, cells[i].col);
        }
    }

    private MatchInfo Evaluate(GridModel grid, CellModel seed, GridPosition pos, bool bornAtSeed)
    {
        ElementModel element = seed.element;
        // h runs along the row (column step 1) and v along the column (row step 1). Both include
        // the seed.
        List<CellModel> h = GetRun(grid, seed, pos, element, 0, 1);
        List<CellModel> v = GetRun(grid, seed, pos, element, 1, 0);
        bool hOk = Qualifies(h.Count, true);
        bool vOk = Qualifies(v.Count, false);
        CellModel cross = seed;
        // A line through the seed may be crossed by a line through another of its cells.
        if (hOk != vOk)
        {
            // This runs only when exactly one line qualifies. Each cell of that line is tried as
            // the crossing point, and the longest qualifying perpendicular run wins; on a tie the
            // first one found is kept. Example: a seed at the left end of a row of 3, whose middle
            // cell is the top of a column of 3, takes v from that column and sets cross to the
            // middle cell, a T shape.
            List<CellModel> line = hOk ? h : v;
            for (int i = 0; i < line.Count; i++)
            {
                List<CellModel> other = GetRun(grid, line[i], line[i].pos, element, hOk ? 1 : 0, hOk ? 0 : 1);
                if (Qualifies(other.Count, !hOk) && other.Count > (hOk ? v.Count : h.Count))
                {
                    if (hOk) { v = other; } else { h = other; }
                    cross = line[i];
                }
            }
            // Checked again because h or v may have been replaced.
            hOk = Qualifies(h.Count, true);
            vOk = Qualifies(v.Count, false);
        }
        // The 2x2 check runs only when the fish shape is switched on.
        List<CellModel> square = GameConfig.MATCH_FOURSQUARE ? GetSquare(grid, seed, pos, element) : null;
        if (!hOk && !vOk && square == null)
        {
            return null;
        }

        MatchType shape = MatchType.None;
        MatchInfo info = new MatchInfo();
        if (hOk)
        {
            shape |= MatchType.Horizontal;
            // AddCells skips cells already added, so the crossing cell appears only once.
            AddCells(info.matchCells, h);
        }
        if (vOk)
        {
            shape |= MatchType.Vertical;
            AddCells(info.matchCells, v);
        }
        if (square != null)
        {
            shape |= MatchType.Foursquare;
            AddCells(info.matchCells, square);
        }

        CellModel bornCell;
        BombType bomb = GetBombType(shape, h, v, cross, out bornCell);
        // A fish forms only when no bomb shape applies, so a bomb always wins over a 2x2 block.
        bool isFish = bomb == BombType.None && (shape & MatchType.Foursquare) != 0;
        if (bomb == BombType.None && !isFish)
        {
            return info;
        }
        // When testing a moved piece, its cell is chosen as the birth cell whenever that cell is
        // part of the match.
        if (bornAtSeed && info.matchCells.Contains(seed))
        {
            bornCell = seed;
        }
        else if (bornCell == null)
        {
            // bornCell can still be null here only for a fish, so square is not null. The fish is
            // born in the square's first cell.
            bornCell = square[0];
        }
        // If the chosen cell can hold the piece neither now nor later, the first match cell that
        // can hold it now is used. If there is none, the match clears without a special piece.
        if (!bornCell.CanCellFormComplex() && !bornCell.CanDelayFormComplex())
        {
            bornCell = info.matchCells.Find(c => c.CanCellFormComplex());
            if (bornCell == null)
            {
                return info;
            }
        }
        info.complexFixedCell = bornCell;
        info.complex = isFish ? ElementModel.CreateFish(element.color) : ElementModel.CreateBomb(bomb, element.color);
        return info;
    }

    private static BombType GetBombType(MatchType shape, List<CellModel> h, List<CellModel> v, CellModel cross, out CellModel bornCell)
    {
        bool hOk = (shape & MatchType.Horizontal) != 0;
        bool vOk = (shape & MatchType.Vertical) != 0;
        bornCell = null;
        // Lines of 5 or more are checked first, so a colour bomb beats every other shape. It is
        // born at the crossing, or in the middle of the long line when there is only one line.
        if ((hOk && h.Count >= 5 && CommonConfig.h5) || (vOk && v.Count >= 5 && CommonConfig.v5))
        {
            bornCell = (hOk && vOk) ? cross : Middle(h.Count >= 5 && hOk ? h : v);
            return BombType.Color;
        }
        if (hOk && vOk)
        {
            bornCell = cross;
            // Whether the crossing cell is an end of each line decides the shape: the end of both
            // lines is an L, the end of one is a T, and the end of neither is a cross in the
            // middle.
            bool hEnd = cross == h[0] || cross == h[h.Count - 1];
            bool vEnd = cross == v[0] || cross == v[v.Count - 1];
            if (hEnd && vEnd)
            {
                // Example: a row of 4 and a column of 3 meeting at their ends form an L, which
                // gives a cross bomb when L34 is on. With L34 off, the code falls through and the
                // row of 4 forms a horizontal bomb at the crossing, provided h4 is on.
                if (h.Count >= 4 || v.Count >= 4)
                {
                    if (CommonConfig.L34) { return BombType.Cross; }
                }
                else if (CommonConfig.L33)
                {
                    return BombType.Square;
                }
            }
            else if (hEnd || vEnd)
            {
                if (CommonConfig.T33) { return BombType.Square; }
            }
            else if (CommonConfig.C33)
            {
                return BombType.Cross;
            }
        }
        // Reached when no shape above applied. Lines of 4 are tried next; when both lines are
        // present, the horizontal line must be at least as long as the vertical one. bornCell
        // keeps the crossing if it was already set.
        if (hOk && h.Count >= 4 && CommonConfig.h4 && (!vOk || h.Count >= v.Count))
        {
            bornCell = bornCell ?? Middle(h);
            return BombType.Horizontal;
        }
        if (vOk && v.Count >= 4 && CommonConfig.v4)
        {
            bornCell = bornCell ?? Middle(v);
            return BombType.Vertical;
        }
        // No bomb. bornCell may still hold the crossing, which Evaluate uses as the birth cell if
        // the match is a fish.
        return BombType.None;
    }

    private static CellModel Middle(List<CellModel> line)
    {
        // Picks the lower middle for an even count: index 1 of 4, index 2 of 5.
        return line[(line.Count - 1) / 2];
    }

    private static bool Qualifies(int length, bool horizontal)
    {
        if (horizontal)
        {
            // A run needs at least 3 cells and at least one switched-on shape it is long enough
            // for. With h3 off and h4 on, a row of 3 fails and a row of 4 passes.
            return length >= 3 && (CommonConfig.h3 || (length >= 4 && CommonConfig.h4) || (length >= 5 && CommonConfig.h5) || (length >= 6 && CommonConfig.h6));
        }
        return length >= 3 && (CommonConfig.v3 || (length >= 4 && CommonConfig.v4) || (length >= 5 && CommonConfig.v5) || (length >= 6 && CommonConfig.v6));
    }

    /// <summary>
    /// The cells in line with pos along (dRow, dCol) that match the piece, in order, pos's cell
    /// (seed) included.
    /// </summary>
    private static List<CellModel> GetRun(GridModel grid, CellModel seed, GridPosition pos, ElementModel element, int dRow, int dCol)
    {
        List<CellModel> run = new List<CellModel>();
        for (int i = 1; ; i++)
        {
            // Walks back from pos and inserts at the front, so the list stays in board order. The
            // seed is never tested by Joinable, so it counts even when pos is not its own cell.
            CellModel cell = Joinable(grid, pos.row - dRow * i, pos.col - dCol * i, element);
            if (cell == null) { break; }
            run.Insert(0, cell);
        }
        run.Add(seed);
        for (int i = 1; ; i++)
        {
            CellModel cell = Joinable(grid, pos.row + dRow * i, pos.col + dCol * i, element);
            if (cell == null) { break; }
            run.Add(cell);
        }
        return run;
    }

    private static List<CellModel> GetSquare(GridModel grid, CellModel seed, GridPosition pos, ElementModel element)
    {
        // Tries the four 2x2 blocks that contain pos, upper-left block first, and returns the
        // first one whose cells all join. The seed stands in for the cell at pos.
        for (int dRow = -1; dRow <= 0; dRow++)
        {
            for (int dCol = -1; dCol <= 0; dCol++)
            {
                List<CellModel> square = new List<CellModel>(4);
                for (int r = 0; r < 2; r++)
                {
                    for (int c = 0; c < 2; c++)
                    {
                        int row = pos.row + dRow + r;
                        int col = pos.col + dCol + c;
                        CellModel cell = (row == pos.row && col == pos.col) ? seed : Joinable(grid, row, col, element);
                        if (cell != null)
                        {
                            square.Add(cell);
                        }
                    }
                }
                if (square.Count == 4)
                {
                    return square;
                }
            }
        }
        return null;
    }

    private static CellModel Joinable(GridModel grid, int row, int col, ElementModel element)
    {
        CellModel cell = grid.GetActiveCellAt(row, col);
        // A cell joins when it is active, matches the piece's type and colour, and is cleared by
        // matches.
        return (cell != null && cell.CanMatch(element.type, element.color) && cell.isElimByMatch) ? cell : null;
    }

    private static void AddCells(List<CellModel> cells, List<CellModel> more)
    {
        for (int i = 0; i < more.Count; i++)
        {
            // Duplicates are found by reference and skipped.
            if (!cells.Contains(more[i]))
            {
                cells.Add(more[i]);
            }
        }
    }
}
