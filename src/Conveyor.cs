using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// A piece of conveyor belt on a cell, read from the cell's "conveyor": the side the belt comes in
/// by ("in"), the side it leaves by ("out") and whether it sits lowered ("lowered"). A piece whose
/// sides are not opposite is a turn, counter-clockwise when the belt turns left.
/// </summary>
public class Conveyor
{
    public Direction inSide;

    public Direction outSide;

    public bool lowered;

    private GridPosition _position;

    public Conveyor(MTJSONObject conf)
    {
        inSide = (Direction)conf.GetInt("in");
        outSide = (Direction)conf.GetInt("out");
        lowered = conf.GetBool("lowered");
    }

    public GridPosition position
    {
        get { return _position; }
    }

    /// <summary>
    /// The way the belt moves as it enters the cell.
    /// </summary>
    public Vector2 inDirection
    {
        get { return -DirectionUtil.dirToV2(inSide); }
    }

    /// <summary>
    /// The way the belt moves as it leaves the cell.
    /// </summary>
    public Vector2 outDirection
    {
        get { return DirectionUtil.dirToV2(outSide); }
    }

    public bool isTurn
    {
        get { return inDirection != outDirection; }
    }

    public bool isCounterClockWiseTurn
    {
        get
        {
            Vector2 a = inDirection;
            Vector2 b = outDirection;
            return a.x * b.y - a.y * b.x > 0;
        }
    }

    public string name
    {
        get { return isTurn ? "ConveyorTurn" : "ConveyorStraight"; }
    }

    public void SetPosition(int row, int col)
    {
        _position = new GridPosition(row, col);
    }
}
