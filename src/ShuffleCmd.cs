using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Shows a shuffle the engine has made: the shuffle effect plays over the board and the views of
/// the pieces dealt out again fly to their new cells. It runs on its own, not in the engine's
/// Commander, and ends after SHUFFLE_TIME.
/// </summary>
public class ShuffleCmd : BaseCommand
{
    private const float SHUFFLE_TIME = 1f;

    private List<CellModel> _cells;

    public ShuffleCmd(List<CellModel> cells)
    {
        _cells = cells;
    }

    public override void Start()
    {
        base.Start();
        LevelController.Current.gameObject.RunActions(new MTDelayTime(SHUFFLE_TIME), new MTCallFunc(Done));
        GridRange range = gridModel.activeRange;
        EffectController.Current.ShowShuffleElim(new Vector3(range.minCol + (range.colSpan - 1) * 0.5f, range.minRow + (range.rowSpan - 1) * 0.5f, 0));
        for (int i = 0; i < _cells.Count; i++)
        {
            CellModel cell = _cells[i];
            Element view = gridView.GetElement(cell.element);
            if (view != null)
            {
                gridView.ResetItemZOrder(view);
                view.RunAction(new MTMoveTo(SHUFFLE_TIME, new Vector3(cell.col, cell.row, view.transform.localPosition.z)));
            }
        }
    }
}
