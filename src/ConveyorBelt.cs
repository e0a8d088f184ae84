using System.Collections.Generic;

/// <summary>
/// A run of conveyor cells in the order the belt moves, each cell's conveyor leading into the
/// next; a loop ends where it began. A belt runs only while one of its cells is on screen.
/// </summary>
public class ConveyorBelt
{
    public List<CellModel> conveyorCells = new List<CellModel>();

    public bool isLoop;

    private GridModel _grid;

    public ConveyorBelt(GridModel grid)
    {
        _grid = grid;
    }

    public bool isActive
    {
        get
        {
            for (int i = 0; i < conveyorCells.Count; i++)
            {
                if (_grid.IsActiveCell(conveyorCells[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
