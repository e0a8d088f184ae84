using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line blast: from its cell it runs both ways along its row (horizontal), its column
/// (vertical) or both (cross), hitting one more cell each way every STEP_TIME until it leaves the
/// part of the board on screen. A wall on the way takes the hit and stops that side, as does a
/// cell that blocks striped bombs once hit. A bomb piece's own cell was hit already and is passed
/// over; a blast placed by a prop or another bomb hits its cell too.
/// </summary>
public class ElimStripedCmd : BaseCommand
{
    private const float STEP_TIME = 0.04f;

    private ElementModel _element;
    private int _row;
    private int _col;
    private BombType _type;
    private ElementColor _color;
    private CellModel _jamSourceCell;
    private List<Vector2> _directions = new List<Vector2>();
    private int _distance;
    private float _time;

    public ElimStripedCmd(int row, int col, BombType type, ElementColor color, CellModel jamSourceCell = null)
    {
        _row = row;
        _col = col;
        _type = type;
        _color = color;
        _jamSourceCell = jamSourceCell;
    }

    public ElimStripedCmd(ElementModel element) : this(element.row, element.col, (BombType)element.subType, element.color)
    {
        _element = element;
    }

    public override void Start()
    {
        base.Start();
        if (_type != BombType.Vertical)
        {
            _directions.Add(Vector2.left);
            _directions.Add(Vector2.right);
        }
        if (_type != BombType.Horizontal)
        {
            _directions.Add(Vector2.up);
            _directions.Add(Vector2.down);
        }
        if (_element == null)
        {
            Hit(gridModel.GetActiveCellAt(_row, _col));
            Engine.Instance.StartSideEliminate();
        }
        else
        {
            _jamSourceCell = Engine.Instance.hasJamInCells(gridModel.GetCellAt(_row, _col));
            ClearDeadPiece(_element);
        }
        bool madeByColorBomb = _element != null && _element.isMadeByRainbow;
        if (_type != BombType.Vertical)
        {
            EffectController.Current.ShowHBombEffect(_color, _row, _col, 1, madeByColorBomb);
        }
        if (_type != BombType.Horizontal)
        {
            EffectController.Current.ShowVBombEffect(_color, _row, _col, 1, madeByColorBomb);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        while (_time >= STEP_TIME && _directions.Count > 0)
        {
            _time -= STEP_TIME;
            _distance++;
            for (int i = _directions.Count - 1; i >= 0; i--)
            {
                if (!Step(_directions[i]))
                {
                    _directions.RemoveAt(i);
                }
            }
            Engine.Instance.StartSideEliminate();
        }
        if (_directions.Count == 0 && _time >= RECV_DELAY)
        {
            Done();
        }
    }

    /// <summary>
    /// Hits the next cell one way; false once that way is finished.
    /// </summary>
    private bool Step(Vector2 dir)
    {
        GridModel grid = gridModel;
        int dRow = (int)dir.y;
        int dCol = (int)dir.x;
        int row = _row + dRow * _distance;
        int col = _col + dCol * _distance;
        if (!grid.activeRange.Contains(row, col))
        {
            return false;
        }
        int fromRow = row - dRow;
        int fromCol = col - dCol;
        if (grid.IsBorderBlock(fromRow, fromCol, dRow, dCol))
        {
            Engine.Instance.EliminateBorder(FindBorder(grid, fromRow + row, fromCol + col));
            return false;
        }
        CellModel cell = grid.GetActiveCellAt(row, col);
        if (cell == null)
        {
            return true;
        }
        bool blocks = cell.isBlockStripedBomb;
        Hit(cell);
        return !blocks;
    }

    private void Hit(CellModel cell)
    {
        if (cell != null)
        {
            HitCell(cell, ElimSource.Bomb, _jamSourceCell);
        }
    }

    private static BorderModel FindBorder(GridModel grid, int key1, int key2)
    {
        List<BorderModel> borders = grid.borders;
        for (int i = 0; i < borders.Count; i++)
        {
            if (borders[i].key1 == key1 && borders[i].key2 == key2)
            {
                return borders[i];
            }
        }
        return null;
    }
}
