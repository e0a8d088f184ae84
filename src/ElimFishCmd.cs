/*
 * Start records the fish's own cell, picks a target with FindTarget, and clears the dead fish's
 * view. It then adds one to the target's count in the static s_markedCells and sends a missile
 * there over FLY_TIME. Once FLY_TIME has passed, Update calls Arrive, which takes the mark off,
 * hits the target with the fish's cell passed as jam source, and destroys the missile. The command
 * ends RECV_DELAY after that. s_markedCells is shared by every fish command and empties only
 * through arrivals or ClearFishMarkedCells.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// A fish that is set off flies to one cell and hits it. The cell is the best one the finders
/// give, where a cell no other fish is flying at wins over any finder's worth; fish flying at the
/// same time so spread out. The fish carries the jam of the cell it left.
/// </summary>
public class ElimFishCmd : BaseCommand
{
    /// <summary>
    /// Worked case: an unmarked cell whose finder gives 5 scores 2005, while a marked cell whose
    /// finder gives 100 scores 100.
    /// </summary>
    private const int UNTOUCHED_CELL_BONUS = 2000;
    private const float FLY_TIME = 0.6f;

    private static Dictionary<CellModel, int> s_markedCells = new Dictionary<CellModel, int>();

    private ElementModel _element;
    private List<TargetFinder> _finders;
    private CellModel _cell;
    private CellModel _targetCell;
    private GameObject _missile;
    private float _time;
    private bool _isArrived;

    public ElimFishCmd(ElementModel element, List<TargetFinder> finders)
    {
        _element = element;
        _finders = finders;
    }

    public static void ClearFishMarkedCells()
    {
        s_markedCells.Clear();
    }

    public override void Start()
    {
        base.Start();
        _cell = gridModel.GetCellAt(_element.row, _element.col);
        _targetCell = FindTarget();
        ClearDeadPiece(_element);
        if (_targetCell == null)
        {
            // Marking the fish as arrived skips Arrive, so a null target is never hit; the command
            // still ends at FLY_TIME plus RECV_DELAY.
            _isArrived = true;
            return;
        }
        int count;
        // TryGetValue leaves count at 0 for an unmarked cell, so its first mark becomes 1.
        s_markedCells.TryGetValue(_targetCell, out count);
        s_markedCells[_targetCell] = count + 1;
        Element missile = EffectController.Current.CreateCloverAsMissile(_element.row, _element.col, _element.color);
        // With no missile view the hit still lands on time in Arrive.
        if (missile != null)
        {
            _missile = missile.gameObject;
            _missile.RunAction(new MTMoveTo(FLY_TIME, new Vector3(_targetCell.col, _targetCell.row, 0)));
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isArrived && _time >= FLY_TIME)
        {
            _isArrived = true;
            Arrive();
        }
        if (_isArrived && _time >= FLY_TIME + RECV_DELAY)
        {
            Done();
        }
    }

    private void Arrive()
    {
        int count;
        if (s_markedCells.TryGetValue(_targetCell, out count))
        {
            // Dropping the key at the last mark makes the cell count as untouched again for later
            // FindTarget calls.
            if (count <= 1)
            {
                s_markedCells.Remove(_targetCell);
            }
            else
            {
                s_markedCells[_targetCell] = count - 1;
            }
        }
        HitCell(_targetCell, ElimSource.Bomb, _cell);
        Engine.Instance.StartSideEliminate();
        if (_missile != null)
        {
            Object.Destroy(_missile);
        }
    }

    private CellModel FindTarget()
    {
        CellModel[] cells = Engine.Instance.GetActiveCells(gridModel, IsTarget, true);
        // A null result means there are no candidate cells, and the fish gets no target.
        if (cells == null)
        {
            return null;
        }
        for (int i = 0; i < _finders.Count; i++)
        {
            _finders[i].Setup();
        }
        CellModel best = null;
        int bestPriority = -1;
        for (int i = 0; i < cells.Length; i++)
        {
            int priority = s_markedCells.ContainsKey(cells[i]) ? 0 : UNTOUCHED_CELL_BONUS;
            // Only the first finder giving a positive priority is added, so the order of _finders
            // ranks them.
            for (int j = 0; j < _finders.Count; j++)
            {
                int finderPriority = _finders[j].GetCellPriority(cells[i], _cell);
                if (finderPriority > 0)
                {
                    priority += finderPriority;
                    break;
                }
            }
            // A strict comparison keeps the earliest cell when scores tie.
            if (priority > bestPriority)
            {
                best = cells[i];
                bestPriority = priority;
            }
        }
        return best;
    }

    private bool IsTarget(CellModel cell)
    {
        if (cell == _cell)
        {
            return false;
        }
        // A live obstacle decides on its own; the element under it is not checked.
        if (cell.HasObstacle() && !cell.obstacle.isDead)
        {
            return cell.obstacle.isElimByBomb && !cell.obstacle.isInvincible;
        }
        if (cell.HasElement())
        {
            ElementModel element = cell.element;
            return !element.isDead && !element.isElimLocked && !element.isReadyToTrigger && !element.isInvincible && element.isElimByBomb;
        }
        // A cell with neither a live obstacle nor an element qualifies only if it has an addition.
        return cell.HasAddition();
    }
}
