using System.Collections.Generic;

/// <summary>
/// Goes for the pieces a level target still wants. With priorityBasedOnRemainNum a piece whose
/// target has more left to collect is worth more. Pieces that are collected by leaving the board
/// rather than by a hit are never aimed at.
/// </summary>
public class CollectElementFinder : TargetFinder
{
    public static readonly HashSet<ElementType> nonCollectableElements = new HashSet<ElementType>()
    {
        ElementType.MusicNote,
        ElementType.Climber,
        ElementType.Fairy,
        ElementType.Lollipop,
        ElementType.FairyDestination,
    };

    private LevelModel _level;
    private bool _priorityBasedOnRemainNum;

    public CollectElementFinder(LevelModel level, bool priorityBasedOnRemainNum)
    {
        _level = level;
        _priorityBasedOnRemainNum = priorityBasedOnRemainNum;
        _priority = COLLECT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        ElementModel element = cell.element;
        if (element == null || nonCollectableElements.Contains(element.type))
        {
            return 0;
        }
        int remain = _level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)element.type, element.color);
        return GetPriority(remain, _priorityBasedOnRemainNum);
    }

    /// <summary>
    /// The worth of an item whose target has remain left: none when nothing is left.
    /// </summary>
    public static int GetPriority(int remain, bool priorityBasedOnRemainNum)
    {
        if (remain <= 0)
        {
            return 0;
        }
        return COLLECT_TARGET + (priorityBasedOnRemainNum ? remain : 0);
    }
}
