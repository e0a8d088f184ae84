using System.Collections.Generic;

/// <summary>
/// Runs the mice hidden in mice boxes. A mouse whose box is hit runs to another box that can take
/// it, or pops out and back when there is none; a spoon hit does not scare it. A mouse whose box
/// breaks is caught. Each mouse runs at most once a round; the runs start once the board settles.
/// </summary>
public class MiceHelper
{
    private List<MouseModel> _pending = new List<MouseModel>();

    private HashSet<CollectionModel> _wildMice = new HashSet<CollectionModel>();

    public void MouseTouched(MouseModel mouse, bool bySpoon)
    {
        CollectionModel collection = mouse.mouse;
        if (collection.isCollected || _wildMice.Contains(collection))
        {
            return;
        }
        CellModel from = mouse.fromCell;
        GridModel grid = LevelController.Current.level.currentGrid;
        if (!from.CanHideMice())
        {
            from.collectionModel = null;
            grid.CollectFound(collection);
            LevelController.Current.CleanCollection();
            return;
        }
        if (bySpoon)
        {
            return;
        }
        List<CellModel> boxes = new List<CellModel>();
        for (int row = grid.activeRange.minRow; row <= grid.activeRange.maxRow; row++)
        {
            for (int col = grid.activeRange.minCol; col <= grid.activeRange.maxCol; col++)
            {
                CellModel cell = grid.GetCellAt(row, col);
                if (cell != null && cell != from && cell.CanHideNewMice())
                {
                    boxes.Add(cell);
                }
            }
        }
        if (boxes.Count > 0)
        {
            mouse.toCell = boxes[UnityEngine.Random.Range(0, boxes.Count)];
            from.collectionModel = null;
        }
        from.MouseState = MouseState.MouseMoving;
        mouse.toCell.MouseState = MouseState.MouseMoving;
        _wildMice.Add(collection);
        _pending.Add(mouse);
    }

    /// <summary>
    /// Starts the runs of the mice touched since the last call.
    /// </summary>
    public void Update()
    {
        if (_pending.Count == 0)
        {
            return;
        }
        List<MouseModel> mice = new List<MouseModel>(_pending);
        _pending.Clear();
        for (int i = 0; i < mice.Count; i++)
        {
            Engine.Instance.StartMouseMoveCmd(mice[i]);
        }
    }

    /// <summary>
    /// Settles a mouse in the box it ran to; the mouse commands call it when the run ends.
    /// </summary>
    public void OnMouseArrived(MouseModel mouse)
    {
        mouse.fromCell.MouseState = MouseState.Empty;
        mouse.toCell.MouseState = MouseState.Empty;
        mouse.toCell.collectionModel = mouse.mouse;
        mouse.mouse.row = mouse.toCell.row;
        mouse.mouse.col = mouse.toCell.col;
    }

    /// <summary>
    /// A new round: every mouse may run again.
    /// </summary>
    public void ClearWildMouse()
    {
        _wildMice.Clear();
    }
}
