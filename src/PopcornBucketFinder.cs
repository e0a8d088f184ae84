/// <summary>
/// In a level that wants popcorn, goes for popcorn buckets still filling up, so they burst sooner.
/// </summary>
public class PopcornBucketFinder : TargetFinder
{
    public PopcornBucketFinder()
    {
        _priority = COLLECT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        ElementModel element = cell.element;
        if (element == null || element.type != ElementType.PopcornBucket || element.isReadyToTrigger)
        {
            return 0;
        }
        return _priority;
    }
}
