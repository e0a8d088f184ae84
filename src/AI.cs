using System.Collections.Generic;
using QuabeRex;

/// <summary>
/// Steers what the generators drop and judges moves for the simulated play. A special piece (any
/// but a plain jelly) drops at most once a step, and not at all once the level target that asks
/// for it is met; music notes only while the board holds fewer than the target still needs.
/// </summary>
public class AI : Singleton<AI>
{
    private LevelGenerateWeightModel _levelGenerate;

    private Dictionary<ElementType, int> _lastCreateStep = new Dictionary<ElementType, int>();

    private Dictionary<ElementType, int> _createCount = new Dictionary<ElementType, int>();

    /// <summary>
    /// Takes the level's colour weights for a new play and forgets what earlier plays dropped.
    /// </summary>
    public void SetLevelGenerate(LevelGenerateWeightModel model)
    {
        _levelGenerate = model;
        _lastCreateStep.Clear();
        _createCount.Clear();
    }

    public void RecodeCreate(ElementType type, int step)
    {
        _lastCreateStep[type] = step;
        int count;
        _createCount.TryGetValue(type, out count);
        _createCount[type] = count + 1;
    }

    public bool CanGenerateType(ElementType type)
    {
        if (type == ElementType.Jelly)
        {
            return true;
        }
        int lastStep;
        if (_lastCreateStep.TryGetValue(type, out lastStep) && Engine.Instance.round != null && lastStep == Engine.Instance.round.step)
        {
            return false;
        }
        LevelModel level = CurrentLevel;
        if (level == null)
        {
            return true;
        }
        TargetModel target = level.GetTargetModelByItem(ItemType.Element, (int)type);
        if (target == null)
        {
            return true;
        }
        if (target.isComplete)
        {
            return false;
        }
        if (type == ElementType.MusicNote)
        {
            return CountOnBoard(level.currentGrid, ElementType.MusicNote, null) < target.GetRemainNum();
        }
        return true;
    }

    /// <summary>
    /// Narrows the colour weights of a music note to be dropped: colours the level does not use are
    /// left out, and so are the colours of the notes on the board, unless no colour would be left.
    /// </summary>
    public void CanGenerateMusic(int[] colorWeights)
    {
        if (_levelGenerate != null)
        {
            for (int i = 0; i < colorWeights.Length; i++)
            {
                if (i >= _levelGenerate.levelColorWeight.Length || _levelGenerate.levelColorWeight[i] <= 0)
                {
                    colorWeights[i] = 0;
                }
            }
        }
        LevelModel level = CurrentLevel;
        if (level == null || level.currentGrid == null)
        {
            return;
        }
        HashSet<ElementColor> used = new HashSet<ElementColor>();
        CountOnBoard(level.currentGrid, ElementType.MusicNote, used);
        bool anyLeft = false;
        for (int i = 0; i < colorWeights.Length; i++)
        {
            if (colorWeights[i] > 0 && !used.Contains((ElementColor)(i + 1)))
            {
                anyLeft = true;
            }
        }
        if (!anyLeft)
        {
            return;
        }
        for (int i = 0; i < colorWeights.Length; i++)
        {
            if (used.Contains((ElementColor)(i + 1)))
            {
                colorWeights[i] = 0;
            }
        }
    }

    /// <summary>
    /// What eliminating the matched cells would bring: a collection found, an obstacle or a
    /// neighbouring piece broken, jam spread, cotton candy or a fly mob collected, a target piece
    /// collected, or a music note moved down; Nothing when none of these.
    /// </summary>
    public EliminateResult EstimateEliminateResult(List<CellModel> cells, LevelModel level)
    {
        GridModel grid = level.currentGrid;
        bool hasJam = false;
        bool lacksJam = false;
        EliminateResult best = EliminateResult.Nothing;
        for (int i = 0; i < cells.Count; i++)
        {
            CellModel cell = cells[i];
            hasJam |= cell.hasJam;
            lacksJam |= !cell.hasJam;
            if (cell.HasCollection() && !cell.collectionModel.isCollected && cell.HasAddition())
            {
                return EliminateResult.CollectionCollect;
            }
            if (cell.HasObstacle() || cell.HasAddition())
            {
                best = Better(best, EliminateResult.ObstacleBreak);
            }
            if (cell.element != null)
            {
                if (cell.element.isFlyMob)
                {
                    best = Better(best, EliminateResult.FlyMobCollect);
                }
                if (level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)cell.element.type, cell.element.color) > 0)
                {
                    best = Better(best, EliminateResult.TargetElementCollect);
                }
            }
            if (cell.prev != null && cell.prev.element != null && cell.prev.element.isMusicNote)
            {
                best = Better(best, EliminateResult.MusicNoteMove);
            }
            for (int d = 0; d < Engine.SIDE_DIRECTIONS.Length; d++)
            {
                CellModel side = grid.GetActiveCellAt(cell.row + (int)Engine.SIDE_DIRECTIONS[d].y, cell.col + (int)Engine.SIDE_DIRECTIONS[d].x);
                if (side == null || cells.Contains(side) || !side.isSideElimByMatch)
                {
                    continue;
                }
                if (side.element != null && side.element.isCottonCandy)
                {
                    best = Better(best, EliminateResult.CottonCandyCollect);
                }
                else
                {
                    best = Better(best, EliminateResult.ObstacleBreak);
                }
            }
        }
        if (hasJam && lacksJam)
        {
            best = Better(best, EliminateResult.JamSpread);
        }
        return best;
    }

    private static EliminateResult Better(EliminateResult current, EliminateResult found)
    {
        return current == EliminateResult.Nothing || found < current ? found : current;
    }

    private static LevelModel CurrentLevel
    {
        get { return LevelController.Current != null ? LevelController.Current.level : null; }
    }

    private static int CountOnBoard(GridModel grid, ElementType type, HashSet<ElementColor> colors)
    {
        int count = 0;
        if (grid == null)
        {
            return count;
        }
        for (int row = 0; row < grid.rowSpan; row++)
        {
            for (int col = 0; col < grid.colSpan; col++)
            {
                CellModel cell = grid.GetCellAt(row, col);
                if (cell != null && cell.element != null && cell.element.type == type)
                {
                    count++;
                    if (colors != null)
                    {
                        colors.Add(cell.element.color);
                    }
                }
            }
        }
        return count;
    }
}
