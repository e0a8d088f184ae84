using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// A bubble nozzle on the edge of the board, read from the grid's "nozzles": its cell ("row",
/// "col") outside the board and the side it sprays towards ("direction"); targetPos is the board
/// cell it sprays into.
/// </summary>
public class OutBubbleNozzleModel
{
    private GridPosition _position;

    private Vector2 _direction;

    public OutBubbleNozzleModel(int row, int col, Direction direction)
    {
        _position = new GridPosition(row, col);
        _direction = DirectionUtil.dirToV2(direction);
    }

    public GridPosition position
    {
        get { return _position; }
    }

    public int row
    {
        get { return _position.row; }
    }

    public int col
    {
        get { return _position.col; }
    }

    public Vector2 direction
    {
        get { return _direction; }
    }

    public GridPosition targetPos
    {
        get { return new GridPosition(_position.row + (int)_direction.y, _position.col + (int)_direction.x); }
    }

    public string name
    {
        get { return "OutBubbleNozzle_" + _position.row + "_" + _position.col; }
    }
}
