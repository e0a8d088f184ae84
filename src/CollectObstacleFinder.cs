/// <summary>
/// Goes for the obstacles a level target still wants, worth more with more left to collect when
/// priorityBasedOnRemainNum is set.
/// </summary>
public class CollectObstacleFinder : TargetFinder
{
    private LevelModel _level;
    private bool _priorityBasedOnRemainNum;

    public CollectObstacleFinder(LevelModel level, bool priorityBasedOnRemainNum)
    {
        _level = level;
        _priorityBasedOnRemainNum = priorityBasedOnRemainNum;
        _priority = COLLECT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.obstacle == null)
        {
            return 0;
        }
        int remain = _level.CheckThenGetRemainNumOfTarget(ItemType.Obstacle, (int)cell.obstacle.type);
        return CollectElementFinder.GetPriority(remain, _priorityBasedOnRemainNum);
    }
}
