/// <summary>
/// Goes for the cell layers (tiles, ice, honey) a level target still wants, worth more with more
/// left to collect when priorityBasedOnRemainNum is set.
/// </summary>
public class CollectAdditionFinder : TargetFinder
{
    private LevelModel _level;
    private bool _priorityBasedOnRemainNum;

    public CollectAdditionFinder(LevelModel level, bool priorityBasedOnRemainNum)
    {
        _level = level;
        _priorityBasedOnRemainNum = priorityBasedOnRemainNum;
        _priority = COLLECT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.addition == null)
        {
            return 0;
        }
        int remain = _level.CheckThenGetRemainNumOfTarget(ItemType.Addition, (int)cell.addition.type);
        return CollectElementFinder.GetPriority(remain, _priorityBasedOnRemainNum);
    }
}
