using System.Collections.Generic;

/// <summary>
/// Sets off the given bombs one after another, one every interval, as in the final bonus show. A
/// bomb that is gone by its turn is passed over.
/// </summary>
public class TriggerBombCmd : BaseCommand
{
    private List<ElementModel> _bombs;
    private float _interval;
    private int _index;
    private float _time;

    public TriggerBombCmd(List<ElementModel> bombs, float interval)
    {
        _bombs = new List<ElementModel>(bombs);
        _interval = interval;
    }

    public override void Start()
    {
        base.Start();
        _time = _interval;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        while (_index < _bombs.Count && _time >= _interval)
        {
            _time -= _interval;
            Trigger(_bombs[_index++]);
        }
        if (_index >= _bombs.Count && _time >= RECV_DELAY)
        {
            Done();
        }
    }

    private void Trigger(ElementModel bomb)
    {
        CellModel cell = gridModel.GetActiveCellAt(bomb.row, bomb.col);
        if (cell == null || cell.element != bomb || bomb.isDead)
        {
            return;
        }
        Engine.Instance.EliminateCell(cell, ElimSource.Undefined, false, Engine.Instance.hasJamInCells(cell));
        Engine.Instance.SetCellRecvDelayTime(cell, RECV_DELAY);
        Engine.Instance.StartSideEliminate();
    }
}
