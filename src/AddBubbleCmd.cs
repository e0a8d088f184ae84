using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// A bubble nozzle on the edge of the board blows a bubble round the piece in the cell it faces;
/// the bubble flies out of the nozzle.
/// </summary>
public class AddBubbleCmd : BaseCommand
{
    private CellModel _cell;
    private OutBubbleNozzleModel _nozzle;

    public AddBubbleCmd(CellModel cell, OutBubbleNozzleModel nozzle)
    {
        _cell = cell;
        _nozzle = nozzle;
    }

    public override void Start()
    {
        base.Start();
        Obstacle view = SprayBubblesCmd.WrapInBubble(_cell);
        if (view != null)
        {
            Vector3 to = view.transform.localPosition;
            view.transform.SetPositionXY(_nozzle.col, _nozzle.row, true);
            view.RunAction(new MTMoveTo(RECV_DELAY, to));
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
