/// <summary>
/// The water on a board: cells in rows below CurrentWaterLevel are under water and fill in the
/// reverse direction. Broken water pots add to the pending offset, which the engine applies at the
/// end of a round.
/// </summary>
public class WaterModel
{
    private int _level;

    private int _offset;

    public WaterModel(int level)
    {
        _level = level;
    }

    public int CurrentWaterLevel
    {
        get { return _level; }
    }

    public int WaterOffset
    {
        get { return _offset; }
    }

    public void SetWaterOffset(int offset)
    {
        _offset += offset;
    }

    public void ResetWaterOffset()
    {
        _offset = 0;
    }

    public void SetWaterLevel(int level)
    {
        _level = level;
    }
}
