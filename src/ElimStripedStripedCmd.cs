using UnityEngine;

/// <summary>
/// Two striped bombs swapped together set off a row and a column blast where the swapped piece
/// landed; with a square bomb in the pair they are three rows and three columns wide.
/// </summary>
public class ElimStripedStripedCmd : BaseCommand
{
    private ElementModel _em1;
    private ElementModel _em2;
    private float _time;
    private bool _isFired;

    public ElimStripedStripedCmd(ElementModel em1, ElementModel em2)
    {
        _em1 = em1;
        _em2 = em2;
    }

    public override void Start()
    {
        base.Start();
        ClearDeadPiece(_em1);
        ClearDeadPiece(_em2);
        EffectController.Current.ShowCommonCombination(new Vector3(_em1.col, _em1.row, 0));
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isFired && _time >= RECV_DELAY)
        {
            _isFired = true;
            int width = (_em1.isSquareBomb || _em2.isSquareBomb) ? 1 : 0;
            FireLines(_em1.row, _em1.col, width, Engine.Instance.hasJamInCells(gridModel.GetCellAt(_em1.row, _em1.col)));
            Done();
        }
    }

    /// <summary>
    /// Row blasts on the rows within width of row and column blasts on the columns within width
    /// of col, each starting on the line through (row, col).
    /// </summary>
    public static void FireLines(int row, int col, int width, CellModel jamSourceCell)
    {
        for (int i = -width; i <= width; i++)
        {
            CellModel rowCell = gridModel.GetCellAt(row + i, col);
            if (rowCell != null)
            {
                Engine.Instance.TriggerBarExplode(rowCell, BombType.Horizontal, jamSourceCell);
            }
            CellModel colCell = gridModel.GetCellAt(row, col + i);
            if (colCell != null)
            {
                Engine.Instance.TriggerBarExplode(colCell, BombType.Vertical, jamSourceCell);
            }
        }
    }
}
