using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// A piece moving against the fall (as a bubble floats up): the contents of the two cells change
/// places and their views slide across in MOVE_TIME.
/// </summary>
public class ReverseMoveCmd : BaseCommand
{
    private const float MOVE_TIME = 0.2f;

    private CellModel _from;
    private CellModel _to;
    private float _time;

    public ReverseMoveCmd(CellModel from, CellModel to)
    {
        _from = from;
        _to = to;
    }

    public override void Start()
    {
        base.Start();
        Engine.Instance.SwapCell(_from, _to, true, true);
        Slide(_from);
        Slide(_to);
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

    private static void Slide(CellModel cell)
    {
        Slide(gridView.GetElement(cell.element), cell);
        Slide(gridView.GetObstacle(cell.obstacle), cell);
    }

    private static void Slide(ItemView view, CellModel cell)
    {
        if (view == null)
        {
            return;
        }
        gridView.ResetItemZOrder(view);
        view.RunAction(new MTMoveTo(MOVE_TIME, new Vector3(cell.col, cell.row, view.transform.localPosition.z)));
    }
}
