using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// One board of a level: its cells (cells[row][col], row 0 at the bottom, null for holes), the
/// walls between them, the collections hidden in it and the part the camera shows (activeRange).
/// Cells in the active range are enabled; each enabled cell's fall direction links it to the cell
/// it drops into (next) and that cell back to it (prev), so pieces run down chains that end in the
/// tails. A teleporter entrance drops into its exit, and shafts are passed over.
/// </summary>
public class GridModel
{
    public int id;

    public List<List<CellModel>> cells;

    public GridRange range;

    public List<CollectionModel> collections = new List<CollectionModel>();

    public List<CollectionModel> cleanCollections = new List<CollectionModel>();

    public List<CellModel> exits = new List<CellModel>();

    public List<CellModel> tails = new List<CellModel>();

    public List<CellModel> climbers = new List<CellModel>();

    public List<ConveyorBelt> conveyorBelts = new List<ConveyorBelt>();

    public List<OutBubbleNozzleModel> outBubbleNozzles = new List<OutBubbleNozzleModel>();

    public WaterModel water;

    public GridCameraInfo cameraInfo;

    public int maxHoneyNum;

    public int maxActiveFlyMobNum;

    private GridRange _activeRange;

    private bool _hasWater;

    private Dictionary<long, BorderModel> _borders = new Dictionary<long, BorderModel>();

    private List<CollectionConfig> _collectionConfigs;

    private List<CollectionConfig> _pickedCollections;

    public static GridModel Create(GridConfig conf)
    {
        return new GridModel(conf);
    }

    private GridModel(GridConfig conf)
    {
        id = conf.id;
        int rowCount = conf.cells.Count;
        int colCount = 0;
        for (int i = 0; i < rowCount; i++)
        {
            colCount = Mathf.Max(colCount, conf.cells[i].Count);
        }
        range = new GridRange(0, 0, rowCount, colCount);

        cells = new List<List<CellModel>>(rowCount);
        for (int row = 0; row < rowCount; row++)
        {
            List<CellConfig> rowConf = conf.cells[row];
            List<CellModel> rowCells = new List<CellModel>(colCount);
            for (int col = 0; col < colCount; col++)
            {
                CellConfig cellConf = col < rowConf.Count ? rowConf[col] : null;
                rowCells.Add(cellConf == null ? null : CreateCell(row, col, cellConf));
            }
            cells.Add(rowCells);
        }
        SpreadLargeElements();

        MTJSONObject borders = conf.borders;
        if (borders != null && borders.list != null)
        {
            for (int i = 0; i < borders.list.Count; i++)
            {
                MTJSONObject b = borders.list[i];
                BorderModel border = new BorderModel(b.GetInt("key1"), b.GetInt("key2"), b.GetInt("hp", 1));
                _borders[BorderKey(border.key1, border.key2)] = border;
            }
        }

        MTJSONObject nozzles = conf.nozzles;
        if (nozzles != null && nozzles.list != null)
        {
            for (int i = 0; i < nozzles.list.Count; i++)
            {
                MTJSONObject n = nozzles.list[i];
                outBubbleNozzles.Add(new OutBubbleNozzleModel(n.GetInt("row"), n.GetInt("col"), (Direction)n.GetInt("direction")));
            }
        }

        _hasWater = conf.water != null;
        water = new WaterModel(_hasWater ? conf.water.GetInt("level") : range.minRow);
        maxHoneyNum = conf.maxHoneyNum;
        maxActiveFlyMobNum = conf.maxActiveFlyMobNum;
        cameraInfo = new GridCameraInfo(conf.camera, range.rowSpan, range.colSpan);

        _collectionConfigs = conf.collections;
        _pickedCollections = new List<CollectionConfig>();
        for (int i = 0; i < _collectionConfigs.Count; i++)
        {
            if (_collectionConfigs[i].occurrence != CollectionConfig.OCCURRENCE_IMPOSSIBLE)
            {
                _pickedCollections.Add(_collectionConfigs[i]);
            }
        }

        BuildConveyorBelts();
        if (_hasWater)
        {
            UpdateWaterLevel();
        }
        activeRange = range;
        RefreshLinks();
        InitPosWeights();
    }

    private CellModel CreateCell(int row, int col, CellConfig conf)
    {
        CellModel cell = new CellModel(row, col, conf);
        if (!cell.isShaft)
        {
            Vector2 dir = DirectionUtil.dirToV2(conf.direction);
            cell.rawDirection = dir;
            cell.direction = dir;
            cell.inDirection = dir;
        }
        if (cell.isExit)
        {
            exits.Add(cell);
        }
        if (conf.isClimber)
        {
            climbers.Add(cell);
        }
        return cell;
    }

    /// <summary>
    /// A piece spanning several cells is held by every cell it covers.
    /// </summary>
    private void SpreadLargeElements()
    {
        for (int row = 0; row < range.rowSpan; row++)
        {
            for (int col = 0; col < range.colSpan; col++)
            {
                CellModel cell = cells[row][col];
                if (cell == null || cell.element == null || cell.element.row != row || cell.element.col != col)
                {
                    continue;
                }
                ElementModel element = cell.element;
                for (int r = row; r < row + element.rowSpan; r++)
                {
                    for (int c = col; c < col + element.colSpan; c++)
                    {
                        CellModel covered = GetCellAt(r, c);
                        if (covered != null && covered != cell)
                        {
                            covered.AddElement(element);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Conveyor cells are joined in the order the belt moves: each leads into the conveyor cell
    /// beside its out side. A belt starts at a cell nothing leads into; cells left over form loops.
    /// </summary>
    private void BuildConveyorBelts()
    {
        Dictionary<CellModel, CellModel> nextOf = new Dictionary<CellModel, CellModel>();
        HashSet<CellModel> fed = new HashSet<CellModel>();
        List<CellModel> conveyorCells = new List<CellModel>();
        ForEachCell(delegate(CellModel cell)
        {
            if (cell.conveyor == null)
            {
                return;
            }
            conveyorCells.Add(cell);
            Vector2 dir = cell.conveyor.outDirection;
            CellModel next = GetCellAt(cell.row + (int)dir.y, cell.col + (int)dir.x);
            if (next != null && next.conveyor != null)
            {
                nextOf[cell] = next;
                fed.Add(next);
            }
        });

        HashSet<CellModel> used = new HashSet<CellModel>();
        for (int pass = 0; pass < 2; pass++)
        {
            for (int i = 0; i < conveyorCells.Count; i++)
            {
                CellModel start = conveyorCells[i];
                if (used.Contains(start) || (pass == 0 && fed.Contains(start)))
                {
                    continue;
                }
                ConveyorBelt belt = new ConveyorBelt(this);
                CellModel cell = start;
                while (cell != null && !used.Contains(cell))
                {
                    used.Add(cell);
                    belt.conveyorCells.Add(cell);
                    nextOf.TryGetValue(cell, out cell);
                }
                belt.isLoop = cell == start;
                conveyorBelts.Add(belt);
            }
        }
    }

    public int rowSpan
    {
        get { return range.rowSpan; }
    }

    public int colSpan
    {
        get { return range.colSpan; }
    }

    public int cameraRowCount
    {
        get { return cameraInfo.rowCount; }
    }

    public int cameraColCount
    {
        get { return cameraInfo.colCount; }
    }

    /// <summary>
    /// The cells the camera shows. Setting it enables the cells inside and disables the rest; the
    /// drop chains follow once the camera has stopped (OnCameraMoveFinished).
    /// </summary>
    public GridRange activeRange
    {
        get { return _activeRange; }
        set
        {
            _activeRange = value;
            ForEachCell(delegate(CellModel cell)
            {
                cell.enable = _activeRange.Contains(cell.row, cell.col);
            });
        }
    }

    public List<BorderModel> borders
    {
        get { return new List<BorderModel>(_borders.Values); }
    }

    public CellModel GetCellAt(int row, int col)
    {
        if (!range.Contains(row, col))
        {
            return null;
        }
        List<CellModel> rowCells = cells[row - range.minRow];
        int index = col - range.minCol;
        return index < rowCells.Count ? rowCells[index] : null;
    }

    public CellModel GetCellAt(GridPosition pos)
    {
        return GetCellAt(pos.row, pos.col);
    }

    public bool IsActiveCell(int row, int col)
    {
        return _activeRange.Contains(row, col) && GetCellAt(row, col) != null;
    }

    public bool IsActiveCell(CellModel cell)
    {
        return cell != null && _activeRange.Contains(cell.row, cell.col);
    }

    public CellModel GetActiveCellAt(int row, int col)
    {
        return _activeRange.Contains(row, col) ? GetCellAt(row, col) : null;
    }

    public CellModel GetActiveCellByDirection(int row, int col, Vector2 direction)
    {
        return GetActiveCellAt(row + (int)direction.y, col + (int)direction.x);
    }

    private static long BorderKey(int key1, int key2)
    {
        return ((long)key1 << 32) | (uint)key2;
    }

    private bool HasBorder(int key1, int key2)
    {
        return _borders.ContainsKey(BorderKey(key1, key2));
    }

    /// <summary>
    /// Whether a wall stands between two cells. Side-by-side cells are parted by the wall on their
    /// shared edge; diagonal cells only when both ways round the corner cross a wall.
    /// </summary>
    public bool IsBorderBlock(CellModel from, CellModel to)
    {
        if (from == null || to == null)
        {
            return false;
        }
        int dRow = to.row - from.row;
        int dCol = to.col - from.col;
        if (Mathf.Abs(dRow) + Mathf.Abs(dCol) == 1)
        {
            return HasBorder(from.row + to.row, from.col + to.col);
        }
        if (Mathf.Abs(dRow) == 1 && Mathf.Abs(dCol) == 1)
        {
            bool viaSameRow = HasBorder(2 * from.row, from.col + to.col) || HasBorder(from.row + to.row, 2 * to.col);
            bool viaSameCol = HasBorder(from.row + to.row, 2 * from.col) || HasBorder(2 * to.row, from.col + to.col);
            return viaSameRow && viaSameCol;
        }
        return false;
    }

    /// <summary>
    /// Whether a wall stands on the side a cell's pieces leave by (isOut) or come in by.
    /// </summary>
    public bool IsBorderBlock(CellModel cell, bool isOut)
    {
        if (cell == null)
        {
            return false;
        }
        Vector2 dir = isOut ? cell.direction : -cell.inDirection;
        int dRow = (int)dir.y;
        int dCol = (int)dir.x;
        if (dRow == 0 && dCol == 0)
        {
            return false;
        }
        return HasBorder(2 * cell.row + dRow, 2 * cell.col + dCol);
    }

    /// <summary>
    /// Whether a wall stands between the cell at (row, col) and its neighbour dRow rows and dCol
    /// columns away.
    /// </summary>
    public bool IsBorderBlock(int row, int col, int dRow, int dCol)
    {
        return HasBorder(2 * row + dRow, 2 * col + dCol);
    }

    public void RemoveBorder(int key1, int key2)
    {
        _borders.Remove(BorderKey(key1, key2));
    }

    /// <summary>
    /// Picks which of the board's collections show up in this play.
    /// </summary>
    public void SetRandomCollection(CollectRandomConfig collR)
    {
        if (collR != null)
        {
            _pickedCollections = collR.PickCollections(_collectionConfigs);
        }
    }

    /// <summary>
    /// Places the picked collections: every cell a collection covers holds it.
    /// </summary>
    public void ResetCellCollections()
    {
        collections = new List<CollectionModel>();
        cleanCollections = new List<CollectionModel>();
        ForEachCell(delegate(CellModel cell)
        {
            cell.collectionModel = null;
        });
        for (int i = 0; i < _pickedCollections.Count; i++)
        {
            CollectionModel model = new CollectionModel(_pickedCollections[i]);
            collections.Add(model);
            for (int r = model.row; r < model.row + model.rowSpan; r++)
            {
                for (int c = model.col; c < model.col + model.colSpan; c++)
                {
                    CellModel cell = GetCellAt(r, c);
                    if (cell != null)
                    {
                        cell.collectionModel = model;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when a cell loses its addition or its antique box. The cell's collection is found
    /// once none of its cells has an addition left (and, for an antique, its box is broken); it is
    /// then the one entry of cleanCollections. Mice are caught by MiceHelper instead.
    /// </summary>
    public void CleanAddition(CellModel cell)
    {
        cleanCollections.Clear();
        CollectionModel model = cell.collectionModel;
        if (model == null || model.isCollected || model.type == CollectionType.Mice)
        {
            return;
        }
        for (int r = model.row; r < model.row + model.rowSpan; r++)
        {
            for (int c = model.col; c < model.col + model.colSpan; c++)
            {
                CellModel covered = GetCellAt(r, c);
                if (covered == null)
                {
                    continue;
                }
                if (covered.addition != null)
                {
                    return;
                }
                if (model.type == CollectionType.Antique && covered.element != null && covered.element.isAntiqueBox && !covered.element.isDead)
                {
                    return;
                }
            }
        }
        CollectFound(model);
    }

    /// <summary>
    /// Marks a collection found and makes it the one entry of cleanCollections.
    /// </summary>
    public void CollectFound(CollectionModel model)
    {
        cleanCollections.Clear();
        model.isCollected = true;
        cleanCollections.Add(model);
    }

    /// <summary>
    /// Cells below the water level are under water and fill in the reverse direction; a board
    /// without water keeps the fill its cells were given.
    /// </summary>
    public void UpdateWaterLevel()
    {
        if (!_hasWater)
        {
            return;
        }
        int level = water.CurrentWaterLevel;
        ForEachCell(delegate(CellModel cell)
        {
            cell.isFill = cell.row < level;
        });
    }

    /// <summary>
    /// Rebuilds the drop chains for the cells the camera now shows.
    /// </summary>
    public void OnCameraMoveFinished()
    {
        RefreshLinks();
    }

    /// <summary>
    /// Gives every element the position weight of the cell it is in, so it may move down its chain
    /// but not back up.
    /// </summary>
    public void InitPosWeights()
    {
        ForEachCell(delegate(CellModel cell)
        {
            if (cell.element != null)
            {
                cell.element.InitMinPosWeights(cell);
            }
        });
    }

    public List<CellModel> GetSortedBombs()
    {
        List<CellModel> result = new List<CellModel>();
        ForEachActiveCell(delegate(CellModel cell)
        {
            if (cell.available && cell.element != null && cell.element.isBomb && cell.element.row == cell.row && cell.element.col == cell.col)
            {
                result.Add(cell);
            }
        });
        result.Sort((a, b) => b.weight.CompareTo(a.weight));
        return result;
    }

    /// <summary>
    /// Whether a bomb on screen can still be set off by tapping it.
    /// </summary>
    public bool HasAnyTriggerableElement()
    {
        return GetSortedBombs().Count > 0;
    }

    public List<ElementModel> GetAllLittleMushroomModels()
    {
        List<ElementModel> result = new List<ElementModel>();
        ForEachActiveCell(delegate(CellModel cell)
        {
            if (cell.element != null && cell.element.isLittleMushroom && !result.Contains(cell.element))
            {
                result.Add(cell.element);
            }
        });
        return result;
    }

    private void RefreshLinks()
    {
        ForEachCell(delegate(CellModel cell)
        {
            cell.prev = null;
            cell.next = null;
            cell.root = null;
            cell.sidePrevs = null;
            cell.posWeight = 0;
            cell.generatorEnable = cell.HasGenerator() && cell.available;
        });

        // A teleporter entrance is its exit's prev; otherwise the cell dropping straight along its
        // target's fall direction is, and failing that any cell dropping into it. The others
        // dropping into a taken cell are its side prevs and end their own chains.
        List<CellModel> feeders = new List<CellModel>();
        List<CellModel> targets = new List<CellModel>();
        ForEachCell(delegate(CellModel cell)
        {
            if (!cell.available)
            {
                return;
            }
            CellModel target = FindDropTarget(cell);
            if (target != null)
            {
                feeders.Add(cell);
                targets.Add(target);
            }
        });
        for (int pass = 0; pass < 3; pass++)
        {
            for (int i = 0; i < feeders.Count; i++)
            {
                CellModel cell = feeders[i];
                CellModel target = targets[i];
                if (cell.next != null || target.prev != null)
                {
                    continue;
                }
                bool straight = target.row - (int)target.inDirection.y == cell.row && target.col - (int)target.inDirection.x == cell.col;
                if ((pass == 0 && cell.isInTeleporter) || (pass == 1 && straight) || pass == 2)
                {
                    cell.next = target;
                    target.prev = cell;
                }
            }
        }
        for (int i = 0; i < feeders.Count; i++)
        {
            if (targets[i].prev != feeders[i])
            {
                if (targets[i].sidePrevs == null)
                {
                    targets[i].sidePrevs = new List<CellModel>();
                }
                targets[i].sidePrevs.Add(feeders[i]);
            }
        }

        tails = new List<CellModel>();
        ForEachCell(delegate(CellModel cell)
        {
            if (cell.available && cell.next == null)
            {
                tails.Add(cell);
            }
        });
        for (int i = 0; i < tails.Count; i++)
        {
            CellModel tail = tails[i];
            int weight = 0;
            for (CellModel cell = tail; cell != null && cell.root == null; cell = cell.prev)
            {
                cell.root = tail;
                cell.posWeight = weight++;
            }
        }
        ForEachCell(delegate(CellModel cell)
        {
            if (cell.root == null)
            {
                cell.root = cell;
            }
        });
    }

    private CellModel FindDropTarget(CellModel cell)
    {
        if (cell.isInTeleporter)
        {
            CellModel exit = FindTeleporter(cell.teleporterId + 1);
            if (exit != null && exit.available)
            {
                return exit;
            }
        }
        int dRow = (int)cell.direction.y;
        int dCol = (int)cell.direction.x;
        if (dRow == 0 && dCol == 0)
        {
            return null;
        }
        CellModel target = GetCellAt(cell.row + dRow, cell.col + dCol);
        while (target != null && target.isShaft)
        {
            target = GetCellAt(target.row + dRow, target.col + dCol);
        }
        return target != null && target.available ? target : null;
    }

    private CellModel FindTeleporter(int teleId)
    {
        CellModel found = null;
        ForEachCell(delegate(CellModel cell)
        {
            if (cell.teleporterId == teleId)
            {
                found = cell;
            }
        });
        return found;
    }

    private void ForEachCell(System.Action<CellModel> action)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            List<CellModel> rowCells = cells[i];
            for (int j = 0; j < rowCells.Count; j++)
            {
                if (rowCells[j] != null)
                {
                    action(rowCells[j]);
                }
            }
        }
    }

    private void ForEachActiveCell(System.Action<CellModel> action)
    {
        for (int row = _activeRange.minRow; row <= _activeRange.maxRow; row++)
        {
            for (int col = _activeRange.minCol; col <= _activeRange.maxCol; col++)
            {
                CellModel cell = GetCellAt(row, col);
                if (cell != null)
                {
                    action(cell);
                }
            }
        }
    }
}
