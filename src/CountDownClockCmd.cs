/// <summary>
/// The clocks on screen tick one down at the end of a round (value, when above 0, is the step); a
/// clock reaching 0 ends the level as timed out.
/// </summary>
public class CountDownClockCmd : BaseCommand
{
    private CellModel[] _cells;
    private int _value;

    public CountDownClockCmd(CellModel[] cells, int value)
    {
        _cells = cells;
        _value = value;
    }

    public override void Start()
    {
        base.Start();
        int step = _value > 0 ? _value : 1;
        for (int i = 0; i < _cells.Length; i++)
        {
            ElementModel clock = _cells[i].element;
            if (clock == null || clock.type != ElementType.Clock)
            {
                continue;
            }
            clock.subType = UnityEngine.Mathf.Max(0, clock.subType - step);
            if (clock.subType == 0)
            {
                LevelController.Current.LevelFailState = LevelFailReason.ClockTimeUp;
            }
            RefreshView(clock);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
