/// <summary>
/// In a jam level, a fish that leaves from a jam cell goes for cells that can still take jam,
/// since its hit spreads the jam there.
/// </summary>
public class SprawlJamFinder : TargetFinder
{
    public SprawlJamFinder()
    {
        _priority = SPRAW_JAM;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (fishCell == null || !fishCell.hasJam || !cell.CanJam)
        {
            return 0;
        }
        return _priority;
    }
}
