using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area blast around a cell: power 1 hits the 3x3 square, power 2 the 5x5 and power 3 the 7x7
/// without their corners. The blast goes off BLAST_DELAY after the effect starts, shakes the
/// pieces around, and the command lasts until the hit cells may refill. A piece that waits to be
/// born where the bomb stood takes its cell after the blast. The bomb piece's view leaves at once
/// when the piece is dead; a live piece is hit by its own blast.
/// </summary>
public class ElimSquareNoColorCmd : BaseCommand
{
    protected const float BLAST_DELAY = 0.2f;

    protected ElementModel _element;
    protected int _row;
    protected int _col;
    protected int _power;
    protected ElementColor _color;
    protected CellModel _jamSourceCell;
    private float _time;
    private bool _isBlasted;

    public ElimSquareNoColorCmd(ElementModel element, int power) : this(element.row, element.col, power, element)
    {
    }

    protected ElimSquareNoColorCmd(int row, int col, int power, ElementModel element)
    {
        _row = row;
        _col = col;
        _power = power;
        _element = element;
        _color = element != null ? element.color : ElementColor.None;
    }

    public override void Start()
    {
        base.Start();
        _jamSourceCell = Engine.Instance.hasJamInCells(gridModel.GetCellAt(_row, _col));
        ShowStart();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isBlasted && _time >= BLAST_DELAY)
        {
            _isBlasted = true;
            Blast();
        }
        if (_isBlasted && _time >= BLAST_DELAY + RECV_DELAY)
        {
            Done();
        }
    }

    protected virtual void ShowStart()
    {
        ClearDeadPiece(_element);
        EffectController.Current.ShowSquareWithSquare(new Vector3(_col, _row, 0), _color, _power);
    }

    protected void Blast()
    {
        bool hitSelf = _element == null || !_element.isDead;
        List<CellModel> cells = Engine.Instance.GetAdjacentCells(_row, _col, _power, 0, null, hitSelf, _power < 2, _power - 1);
        for (int i = 0; i < cells.Count; i++)
        {
            HitCell(cells[i], ElimSource.Bomb, _jamSourceCell);
        }
        GridPosition pos = new GridPosition(_row, _col);
        Engine.Instance.TryAddSideShake(pos);
        Engine.Instance.StartSideEliminate();
        Engine.Instance.StartSideShake();
        Engine.Instance.PlayShakeSquareEffect(pos);

        ElementModel born = _element != null ? Engine.Instance.GetDelayBornElement(_element) : null;
        CellModel cell = gridModel.GetCellAt(_row, _col);
        if (born != null && cell != null && cell.element == null)
        {
            born.SetPosition(_row, _col);
            cell.AddElement(born);
            born.InitMinPosWeights(cell);
            Element view = AssetUtility.CreateElement(born, !gridModel.IsActiveCell(cell));
            gridView.AddItem(view);
            EffectController.Current.PlayComplexBornEffect(view);
        }
    }
}
