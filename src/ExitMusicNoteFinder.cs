using System.Collections.Generic;

/// <summary>
/// In a music-note level, goes for the cells on the way from each music note to the exits, so
/// hits clear the notes' road down.
/// </summary>
public class ExitMusicNoteFinder : TargetFinder
{
    private HashSet<CellModel> _roadCells = new HashSet<CellModel>();

    public ExitMusicNoteFinder()
    {
        _priority = CELL_TOWARDS_MUSICNOTE_EXIT;
    }

    public override void Setup()
    {
        _roadCells.Clear();
        GridModel grid = LevelController.Current.level.currentGrid;
        CellModel[] notes = Engine.Instance.GetActiveCells(grid, ElementType.MusicNote);
        if (notes == null)
        {
            return;
        }
        Queue<CellModel> open = new Queue<CellModel>(notes);
        while (open.Count > 0)
        {
            CellModel cell = open.Dequeue();
            if (cell.isExit)
            {
                continue;
            }
            List<CellModel> nextCells = Engine.Instance.GetNextCellsForMusicNote(cell);
            for (int i = 0; i < nextCells.Count; i++)
            {
                if (_roadCells.Add(nextCells[i]))
                {
                    open.Enqueue(nextCells[i]);
                }
            }
        }
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        return _roadCells.Contains(cell) ? _priority : 0;
    }
}
