using UnityEngine;

/// <summary>
/// Clears the whole part of the board on screen: two colour bombs swapped together, a big 2x2
/// bomb that breaks, or the colour bomb of a magic-mirror match. After the combination effect
/// (the explosion follows at once for the magic mirror) every cell on screen takes a hit.
/// </summary>
public class ElimColorColorCmd : BaseCommand
{
    private const float COMBINE_TIME = 2.1f;

    private ElementModel _em1;
    private ElementModel _em2;
    private int _row;
    private int _col;
    private float _delay;
    private float _time;
    private bool _isCleared;

    public ElimColorColorCmd(ElementModel em1, ElementModel em2)
    {
        _em1 = em1;
        _em2 = em2;
        _row = em1.row;
        _col = em1.col;
        _delay = COMBINE_TIME;
    }

    public ElimColorColorCmd(ElementModel element)
    {
        _em1 = element;
        _row = element.row;
        _col = element.col;
        _delay = COMBINE_TIME;
    }

    public ElimColorColorCmd(MatchInfo info)
    {
        _row = info.complexFixedCell.row;
        _col = info.complexFixedCell.col;
        _delay = RECV_DELAY;
    }

    public override void Start()
    {
        base.Start();
        Vector3 pos = new Vector3(_col, _row, 0);
        if (_em1 == null)
        {
            EffectController.Current.ShowColorWithColorExplosionMagicMirror(pos);
            return;
        }
        ClearDeadPiece(_em1);
        ClearDeadPiece(_em2);
        EffectController.Current.ShowColorWithColorCombination(pos);
        EffectController.Current.ShowColorWithColorExplosion(pos);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isCleared && _time >= _delay)
        {
            _isCleared = true;
            ClearBoard();
        }
        if (_isCleared && _time >= _delay + RECV_DELAY)
        {
            Done();
        }
    }

    private void ClearBoard()
    {
        GridModel grid = gridModel;
        GridRange range = grid.activeRange;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = grid.GetActiveCellAt(row, col);
                if (cell != null)
                {
                    HitCell(cell, ElimSource.Bomb | ElimSource.ColorBomb);
                }
            }
        }
        Engine.Instance.StartSideEliminate();
        Engine.Instance.StartSideShake();
    }
}
