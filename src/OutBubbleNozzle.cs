/// <summary>
/// The view of a bubble nozzle beside the board.
/// </summary>
public class OutBubbleNozzle : GridMaskedView
{
    private OutBubbleNozzleModel _model;

    public OutBubbleNozzleModel model
    {
        get { return _model; }
        set { _model = value; }
    }
}
