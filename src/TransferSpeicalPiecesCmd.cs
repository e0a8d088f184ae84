/*
 * Work happens in three phases driven by Update. Start subscribes to the camera's
 * MoveCompleteEvent and Update does nothing until the handler sets _isArrived. On the first frame
 * after that, bombs and then fish are swapped, the grid is unmatched and jelly views refreshed,
 * all once. FLY_TIME then passes so the flights end before Done.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// Takes the special pieces (bombs and fish) along to the next part of the board when the level
/// keeps them: once the camera has moved to the target point, each special piece left behind
/// changes places with a plain piece of the part now on screen and its view flies there. The
/// plain pieces are then recoloured so none stands in a match.
/// </summary>
public class TransferSpeicalPiecesCmd : BaseCommand
{
    private const float FLY_TIME = 0.5f;

    private GridCameraPointConfig _target;
    private GridModel _grid;
    private UnMatch.UnMatchHandler _unmatcher;
    private bool _isArrived;
    /// <summary>
    /// Guards the swap step so it runs on one frame only, even though Update keeps running until
    /// FLY_TIME.
    /// </summary>
    private bool _isMoved;
    private float _time;

    public TransferSpeicalPiecesCmd(GridCameraPointConfig target, GridModel grid, UnMatch.UnMatchHandler unmatcher)
    {
        _target = target;
        _grid = grid;
        _unmatcher = unmatcher;
    }

    public override void Start()
    {
        base.Start();
        // Only OnMoveComplete sets _isArrived, so the command waits for a camera move that
        // finishes after Start.
        GridCamera.current.MoveCompleteEvent += OnMoveComplete;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (!_isArrived)
        {
            return;
        }
        if (!_isMoved)
        {
            _isMoved = true;
            Transfer(ElementType.Bomb);
            Transfer(ElementType.Fish);
            _unmatcher.UnmatchAll(_grid);
            RefreshViews();
        }
        // Counting starts on the swap frame itself, including that frame's delta.
        _time += deltaTime;
        if (_time >= FLY_TIME)
        {
            Done();
        }
    }

    private void OnMoveComplete(Vector3 position)
    {
        // Unsubscribed at once so later camera moves do not reach this finished step.
        GridCamera.current.MoveCompleteEvent -= OnMoveComplete;
        _isArrived = true;
    }

    private void Transfer(ElementType type)
    {
        ElementModel[] pieces = Engine.Instance.GetUnActiveCells(_grid, type);
        // Plains are gathered again for each type, so the fish pass sees the board after the bomb
        // swaps.
        CellModel[] plains = Engine.Instance.GetActiveCells(_grid, IsPlainInTarget, true);
        if (pieces == null || plains == null)
        {
            return;
        }
        // Pairs by index and stops at the shorter list: with 3 bombs and 2 plains, the third bomb
        // stays where it is.
        for (int i = 0; i < pieces.Length && i < plains.Length; i++)
        {
            CellModel from = _grid.GetCellAt(pieces[i].row, pieces[i].col);
            CellModel to = plains[i];
            // Skips an entry whose cell no longer holds that very piece.
            if (from == null || from.element != pieces[i])
            {
                continue;
            }
            // Fetched before SwapCell changes the cells.
            Element plainView = gridView.GetElement(to.element);
            Engine.Instance.SwapCell(from, to, false, true);
            if (plainView != null)
            {
                // The plain piece jumps at once to the piece's old cell, while the piece itself
                // flies to the plain's cell over FLY_TIME.
                plainView.transform.SetPositionXY(from.col, from.row, true);
                gridView.ResetItemZOrder(plainView);
            }
            Element pieceView = gridView.GetElement(pieces[i]);
            if (pieceView != null)
            {
                gridView.ResetItemZOrder(pieceView);
                pieceView.isGridMasked = false;
                pieceView.RunAction(new MTMoveTo(FLY_TIME, new Vector3(to.col, to.row, pieceView.transform.localPosition.z)));
            }
        }
    }

    private bool IsPlainInTarget(CellModel cell)
    {
        // Rows run from _target.row up to but not including _target.row + cameraRowCount: row 9
        // with a count of 9 covers rows 9 to 17; columns work alike.
        bool inTarget = cell.row >= _target.row && cell.row < _target.row + _grid.cameraRowCount
            && cell.col >= _target.col && cell.col < _target.col + _grid.cameraColCount;
        return inTarget && cell.CanShuffle() && cell.HasStableElement();
    }

    private void RefreshViews()
    {
        GridRange range = _grid.activeRange;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = _grid.GetActiveCellAt(row, col);
                // Only jelly pieces in the active range are redrawn.
                if (cell != null && cell.element != null && cell.element.isJelly)
                {
                    RefreshView(cell.element);
                }
            }
        }
    }
}
