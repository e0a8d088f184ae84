/// <summary>
/// The finder every level has: any cell a fish can hit is worth DEFAULT_TARGET.
/// </summary>
public class DefaultTargetFinder : TargetFinder
{
    public DefaultTargetFinder()
    {
        _priority = DEFAULT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        return _priority;
    }
}
