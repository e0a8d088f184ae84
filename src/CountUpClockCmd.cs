/// <summary>
/// The clocks on screen gain value (the moves bought), so they wind back.
/// </summary>
public class CountUpClockCmd : BaseCommand
{
    private CellModel[] _cells;
    private int _value;
    private float _time;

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
            if (clock == null || clock.type != ElementType.Clock)
            {
                continue;
            }
            clock.subType += _value;
            Element view = gridView.GetElement(clock);
            if (view != null)
            {
                view.UpdateView();
            }
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time >= RECV_DELAY)
        {
            Done();
        }
    }
}
