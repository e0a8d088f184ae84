using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shock of an area blast: the pieces within two cells of it are pushed away from it and come
/// back. While one shock runs (isCommandActive) the engine starts no other.
/// </summary>
public class SquareElementShakeCmd : BaseCommand
{
    private const int REACH = 2;
    private const float SHAKE_TIME = 0.1f;
    private const float MAGNITUDE = 0.15f;

    private static bool s_isCommandActive;

    private GridPosition _pos;
    private float _time;

    public SquareElementShakeCmd(GridPosition pos)
    {
        _pos = pos;
    }

    public static bool isCommandActive
    {
        get { return s_isCommandActive; }
    }

    public override void Start()
    {
        base.Start();
        s_isCommandActive = true;
        List<CellModel> cells = Engine.Instance.GetAdjacentCells(_pos.row, _pos.col, REACH, 0, null, false);
        for (int i = 0; i < cells.Count; i++)
        {
            Vector2 dir = new Vector2(cells[i].col - _pos.col, cells[i].row - _pos.row).normalized;
            Engine.Instance.TryShakeElementOnCell(cells[i], new ElementShakeInfo(dir, SHAKE_TIME, MAGNITUDE), new ElementShakeInfo(-dir, SHAKE_TIME, -MAGNITUDE));
        }
        Engine.Instance.StartSideShake();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time >= SHAKE_TIME * 2)
        {
            s_isCommandActive = false;
            Done();
        }
    }
}
