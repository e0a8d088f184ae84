using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// The conveyor belts on screen move one cell on at the end of a round: each cell's piece and
/// obstacle go to the next cell of the belt, and those of the belt's last cell come round to its
/// first. The views slide along (the one coming round jumps) in MOVE_TIME.
/// </summary>
public class ConveyorMoveCmd : BaseCommand
{
    public const float CONVEYOR_MOVE_START_DELAY = 0.2f;
    private const float MOVE_TIME = 0.3f;

    private List<ConveyorBelt> _belts;
    private float _time;

    public ConveyorMoveCmd(List<ConveyorBelt> belts)
    {
        _belts = belts;
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < _belts.Count; i++)
        {
            Move(_belts[i].conveyorCells);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time >= MOVE_TIME)
        {
            Done();
        }
    }

    private void Move(List<CellModel> cells)
    {
        int last = cells.Count - 1;
        if (last < 1)
        {
            return;
        }
        ElementModel lastElement = cells[last].element;
        ObstacleModel lastObstacle = cells[last].obstacle;
        for (int i = last; i > 0; i--)
        {
            Engine.Instance.ReplaceCell(cells[i], cells[i - 1], true, true);
        }
        cells[0].obstacle = lastObstacle;
        if (lastObstacle != null)
        {
            lastObstacle.SetPosition(cells[0].row, cells[0].col);
        }
        cells[0].ReplaceElement(lastElement);
        if (lastElement != null)
        {
            lastElement.SetPosition(cells[0].row, cells[0].col);
        }
        for (int i = 0; i <= last; i++)
        {
            CellModel cell = cells[i];
            cell.ResetCellReceiveModeOnStable();
            if (cell.element != null)
            {
                cell.element.UpdateMinPosWeight(cell);
                SlideView(gridView.GetElement(cell.element), cell, i == 0);
            }
            if (cell.obstacle != null)
            {
                SlideView(gridView.GetObstacle(cell.obstacle), cell, i == 0);
            }
        }
    }

    private static void SlideView(ItemView view, CellModel cell, bool jump)
    {
        if (view == null)
        {
            return;
        }
        gridView.ResetItemZOrder(view);
        Vector3 to = new Vector3(cell.col, cell.row, view.transform.localPosition.z);
        if (jump)
        {
            view.transform.localPosition = to;
        }
        else
        {
            view.RunAction(new MTMoveTo(MOVE_TIME, to));
        }
    }
}
