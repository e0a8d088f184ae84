using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Balloons rise one cell at the end of a round. The chain runs from the cell above a run of
/// balloons down through them: each balloon takes the cell above it and the piece that stood above
/// the run drops to the run's bottom cell; the views slide there in MOVE_TIME.
/// </summary>
public class MoveClimberCmd : BaseCommand
{
    private const float MOVE_TIME = 0.3f;

    private List<CellModel> _chain;
    private float _time;

    public MoveClimberCmd(List<CellModel> chain)
    {
        _chain = chain;
    }

    public override void Start()
    {
        base.Start();
        int last = _chain.Count - 1;
        ElementModel top = _chain[0].element;
        for (int i = 0; i < last; i++)
        {
            Engine.Instance.ReplaceCellElement(_chain[i], _chain[i + 1].element);
        }
        Engine.Instance.ReplaceCellElement(_chain[last], top);
        for (int i = 0; i <= last; i++)
        {
            CellModel cell = _chain[i];
            cell.element.UpdateMinPosWeight(cell);
            Element view = gridView.GetElement(cell.element);
            if (view != null)
            {
                gridView.ResetItemZOrder(view);
                view.RunAction(new MTMoveTo(MOVE_TIME, new Vector3(cell.col, cell.row, view.transform.localPosition.z)));
                if (cell.element.type == ElementType.Climber)
                {
                    view.ShowBubbleMove(Vector2.up);
                }
            }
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
}
