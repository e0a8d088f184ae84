/// <summary>
/// The clocks on screen gain value (the moves bought), so they wind back.
/// </summary>
public class CountUpClockCmd : BaseCommand
{
    private CellModel[] _cells;
    private int _value;

    public CountUpClockCmd(CellModel[] cells, int value)
    {
        _cells = cells;
        _value = value;
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < _cells.Length; i++)
        {
            ElementModel clock = _cells[i].element;
            // Cells that hold no clock, or hold another piece, are skipped, so the array may carry
            // any cells.
            if (clock == null || clock.type != ElementType.Clock)
            {
                continue;
            }
            // The count rises by the whole value at once with no upper cap: a clock at 2 given 5
            // shows 7.
            clock.subType += _value;
            RefreshView(clock);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
