/*
 * Assigning a model runs one full build pass: every cell of the whole span, then borders, nozzles
 * and collections, then the foam corners and road lights. Item, addition, jam, nozzle and
 * collection views are kept in dictionaries keyed by their model, cell or "row_col" position, so
 * later calls look them up instead of searching the scene. Conveyor, dye rug, road node, portal
 * and exit views are only parented under their layer holder and are not kept. Foam and road lights
 * are renewed by diffing against what is already shown: the corner checker made in the build pass
 * must exist before UpdateCornerItemViews runs, and CheckRoadLight uses the list
 * CheckLightRoadLinked fills.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The view of one board. Setting its model builds the views of everything on the board, each
/// under the holder of its layer; the grid then keeps them by model so the engine and the level
/// controller can find, add and drop them as play goes on. It also lights the fairy's road up to
/// the first blocked node and puts the foam decorations on the corners where cotton candy meets.
/// </summary>
public class Grid : MonoBehaviour
{
    public BoxCollider2D collider;

    public TouchSimulator toucher;

    private GridModel _model;

    /// <summary>
    /// One view per model; AddItem overwrites any earlier view for the same model, and
    /// RemoveFromMap only removes the entry if it still holds the view passed in.
    /// </summary>
    private Dictionary<ItemModel, ItemView> _items = new Dictionary<ItemModel, ItemView>();

    private Dictionary<AdditionModel, Addition> _additions = new Dictionary<AdditionModel, Addition>();

    /// <summary>
    /// Keyed by the collection's own row and col as "row_col", the same key RemoveCollection takes;
    /// two collections with the same row and col would share one entry.
    /// </summary>
    private Dictionary<string, Collection> _collections = new Dictionary<string, Collection>();

    private Dictionary<CellModel, JamView> _jams = new Dictionary<CellModel, JamView>();

    private Dictionary<OutBubbleNozzleModel, OutBubbleNozzle> _nozzles = new Dictionary<OutBubbleNozzleModel, OutBubbleNozzle>();

    private Dictionary<GridHolderType, Transform> _holders;

    /// <summary>
    /// The foam object shown at each corner; corner (row, col) sits half a cell below and left of
    /// cell (row, col).
    /// </summary>
    private Dictionary<GridPosition, GameObject> _cornerItems = new Dictionary<GridPosition, GameObject>();

    /// <summary>
    /// The last corner id placed at each corner. A corner never set reads as 0, meaning no foam.
    /// </summary>
    private Dictionary<GridPosition, int> _cornerIds = new Dictionary<GridPosition, int>();

    private Dictionary<RoadNodeModel, GameObject> _roadLights = new Dictionary<RoadNodeModel, GameObject>();

    /// <summary>
    /// Road nodes reached from a head on the last CheckLightRoadLinked pass; a node reached from
    /// two heads appears twice.
    /// </summary>
    private List<RoadNodeModel> _linkedRoad = new List<RoadNodeModel>();

    private Dictionary<ElementColor, int> _collectedNormal = new Dictionary<ElementColor, int>();

    /// <summary>
    /// Null until BuildViews runs, so UpdateCornerItemViews must not be called before a model is
    /// set.
    /// </summary>
    private CornerItemChecker _cornerChecker;

    public GridModel model
    {
        get { return _model; }
        set
        {
            _model = value;
            // Each assignment runs a build pass against the new model.
            BuildViews();
        }
    }

    public Dictionary<ItemModel, ItemView> items
    {
        get { return _items; }
    }

    /// <summary>
    /// The child holding one layer of the board, made on first use.
    /// </summary>
    public Transform GetHolder(GridHolderType type)
    {
        if (_holders == null)
        {
            _holders = new Dictionary<GridHolderType, Transform>();
        }
        Transform holder;
        // The holder == null test also catches a holder whose GameObject was destroyed, so it gets
        // looked up or made again.
        if (!_holders.TryGetValue(type, out holder) || holder == null)
        {
            // A child already named after the layer is reused before a new one is made.
            holder = transform.Find(type.ToString());
            if (holder == null)
            {
                holder = new GameObject(type.ToString()).transform;
                holder.SetParent(transform, false);
            }
            _holders[type] = holder;
        }
        return holder;
    }

    private void BuildViews()
    {
        for (int row = 0; row < _model.rowSpan; row++)
        {
            for (int col = 0; col < _model.colSpan; col++)
            {
                CellModel cell = _model.GetCellAt(row, col);
                if (cell != null)
                {
                    // Cells outside the active area still get views, but built masked.
                    BuildCellViews(cell, !_model.IsActiveCell(cell));
                }
            }
        }
        List<BorderModel> borders = _model.borders;
        for (int i = 0; i < borders.Count; i++)
        {
            BorderView border = AssetUtility.CreateBorderView(borders[i], true);
            GetHolder(GridHolderType.Borders).AddChild(border.transform);
        }
        for (int i = 0; i < _model.outBubbleNozzles.Count; i++)
        {
            OutBubbleNozzleModel nozzleModel = _model.outBubbleNozzles[i];
            // A nozzle is masked by whether the cell it aims at is active, not by its own
            // position.
            OutBubbleNozzle nozzle = AssetUtility.CreateOutBubbleNozzle(nozzleModel, !_model.IsActiveCell(nozzleModel.targetPos.row, nozzleModel.targetPos.col));
            GetHolder(GridHolderType.OutElements).AddChild(nozzle.transform);
            _nozzles[nozzleModel] = nozzle;
        }
        for (int i = 0; i < _model.collections.Count; i++)
        {
            AddCollectionView(_model.collections[i]);
        }
        // Made here, before the first UpdateCornerItemViews, which needs it; the first pass covers
        // the model's whole range.
        _cornerChecker = new FoamCornerItemChecker(_model);
        UpdateCornerItemViews(_model.range);
        // Reads only models, so it does not depend on the views built above.
        CheckLightRoadLinked();
    }

    private void BuildCellViews(CellModel cell, bool mask)
    {
        // Only the cell at the element's own row and col builds its view, so an element that other
        // cells also point to gets exactly one view.
        if (cell.element != null && cell.element.row == cell.row && cell.element.col == cell.col)
        {
            AddItem(AssetUtility.CreateElement(cell.element, mask));
        }
        if (cell.obstacle != null)
        {
            AddItem(AssetUtility.CreateObstacle(cell.obstacle, mask));
        }
        if (cell.addition != null)
        {
            Addition addition = AssetUtility.CreateAddition(cell.addition, mask);
            GetHolder(GridHolderType.Addition).AddChild(addition.transform);
            _additions[cell.addition] = addition;
        }
        if (cell.hasJam)
        {
            JamView jam = AssetUtility.CreateJamView(cell, mask);
            GetHolder(GridHolderType.Jams).AddChild(jam.transform);
            _jams[cell] = jam;
        }
        if (cell.conveyor != null)
        {
            Conveyor conveyor = cell.conveyor;
            // Built from the conveyor's own fields and not stored, so the grid cannot find or
            // remove it later.
            GameObject conveyorObj = AssetUtility.CreateConveyor(conveyor.name, conveyor.position, conveyor.outDirection, conveyor.isCounterClockWiseTurn, conveyor.lowered);
            GetHolder(GridHolderType.Conveyors).AddChild(conveyorObj.transform);
        }
        if (cell.dyeRug != null)
        {
            DyeRugView rug = AssetUtility.CreateDyeRug(cell.dyeRug, mask);
            GetHolder(GridHolderType.DyeRug).AddChild(rug.transform);
        }
        if (cell.roadNodeModel != null)
        {
            RoadNodeView road = AssetUtility.CreateRoadNodeView(cell.roadNodeModel);
            // The road node factory may return null, in which case nothing is added.
            if (road != null)
            {
                GetHolder(GridHolderType.Road).AddChild(road.transform);
            }
        }
        if (cell.isTeleporter)
        {
            PortalView portal = cell.isInTeleporter ? AssetUtility.CreatePortalIn(cell) : AssetUtility.CreatePortalOut(cell);
            GetHolder(GridHolderType.GridEffects).AddChild(portal.transform);
        }
        if (cell.isExit)
        {
            GetHolder(GridHolderType.OutElements).AddChild(AssetUtility.CreateExit(cell).transform);
        }
    }

    /// <summary>
    /// A collection's view waits hidden under the board, centred on the cells it covers, until it
    /// is found.
    /// </summary>
    private void AddCollectionView(CollectionModel collection)
    {
        GameObject obj = AssetUtility.CreateCollection("Collections/" + collection.type);
        if (obj == null)
        {
            return;
        }
        // Centred on the covered block: col 3 with colSpan 2 gives x = 3 + 1 * 0.5 = 3.5, halfway
        // between columns 3 and 4; rowSpan 1 leaves y at the row.
        obj.transform.localPosition = new Vector3(collection.col + (collection.colSpan - 1) * 0.5f, collection.row + (collection.rowSpan - 1) * 0.5f, 0);
        GetHolder(GridHolderType.Tiles).AddChild(obj.transform);
        Collection view = obj.GetComponent<Collection>();
        if (view == null)
        {
            // A prefab without a Collection component gets one so the model can be attached.
            view = obj.AddComponent<Collection>();
        }
        view.model = collection;
        obj.SetActive(false);
        _collections[collection.row + "_" + collection.col] = view;
    }

    public void AddItem(ItemView view)
    {
        _items[view.model] = view;
        view.UpdateHolder(this);
    }

    /// <summary>
    /// Takes a view off the board and destroys it; with recycle its pooled art goes back to the
    /// pool first.
    /// </summary>
    public void DestroyItem(ItemView view, bool recycle = false)
    {
        if (view == null)
        {
            return;
        }
        RemoveFromMap(view);
        // With recycle, the pooled art goes back to the pool and the reference is cleared before
        // the view's GameObject is destroyed.
        if (recycle && view.pooledObj != null)
        {
            view.OnRecycled();
            AssetUtility.PoolDestroy(view.pooledObj);
            view.pooledObj = null;
        }
        Destroy(view.gameObject);
    }

    /// <summary>
    /// Forgets a view without destroying it.
    /// </summary>
    public void RemoveFromMap(ItemView view)
    {
        if (view.model != null)
        {
            ItemView kept;
            // The kept == view test keeps a newer view of the same model in place when an older
            // one is removed.
            if (_items.TryGetValue(view.model, out kept) && kept == view)
            {
                _items.Remove(view.model);
            }
        }
    }

    public Element GetElement(ElementModel model)
    {
        // The as cast gives null when the model's view is not an Element.
        return GetItem(model) as Element;
    }

    public Obstacle GetObstacle(ObstacleModel model)
    {
        return GetItem(model) as Obstacle;
    }

    private ItemView GetItem(ItemModel model)
    {
        ItemView view;
        if (model == null || !_items.TryGetValue(model, out view))
        {
            return null;
        }
        return view;
    }

    public Addition GetAddition(AdditionModel model)
    {
        Addition view;
        if (model == null || !_additions.TryGetValue(model, out view))
        {
            return null;
        }
        return view;
    }

    public JamView GetJamView(CellModel cell)
    {
        JamView view;
        if (cell == null || !_jams.TryGetValue(cell, out view))
        {
            return null;
        }
        return view;
    }

    public OutBubbleNozzle GetOutBubbleNozzle(OutBubbleNozzleModel model)
    {
        OutBubbleNozzle view;
        if (model == null || !_nozzles.TryGetValue(model, out view))
        {
            return null;
        }
        return view;
    }

    public Collection GetCollection(CollectionModel model)
    {
        foreach (Collection view in _collections.Values)
        {
            // A linear search over the values; destroyed views compare to null and are skipped.
            if (view != null && view.model == model)
            {
                return view;
            }
        }
        return null;
    }

    /// <summary>
    /// Drops the view of the collection found at "row_col".
    /// </summary>
    public void RemoveCollection(string key)
    {
        Collection view;
        if (_collections.TryGetValue(key, out view))
        {
            _collections.Remove(key);
            if (view != null)
            {
                Destroy(view.gameObject);
            }
        }
    }

    /// <summary>
    /// Forgets a caught mouse's view, which has flown off to the targets.
    /// </summary>
    public void TryRemoveMouseCollection(CollectionModel mouse)
    {
        foreach (KeyValuePair<string, Collection> pair in _collections)
        {
            if (pair.Value != null && pair.Value.model == mouse)
            {
                // Removing from the dictionary while enumerating it breaks the enumerator, so the
                // method returns at once; the view itself is not destroyed.
                _collections.Remove(pair.Key);
                return;
            }
        }
    }

    /// <summary>
    /// The fairy's ship on the board, or null.
    /// </summary>
    public ElementFairy GetShip()
    {
        // The first fairy found in dictionary order; nothing here guarantees there is only one.
        foreach (ItemView view in _items.Values)
        {
            ElementFairy ship = view as ElementFairy;
            if (ship != null)
            {
                return ship;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the plain pieces eliminated, by colour.
    /// </summary>
    public void CollectNormalElement(ElementColor color)
    {
        int count;
        // TryGetValue leaves count at 0 for a colour not seen yet, so the first hit stores 1.
        _collectedNormal.TryGetValue(color, out count);
        _collectedNormal[color] = count + 1;
    }

    public void ResetElementZOrders()
    {
        foreach (ItemView view in _items.Values)
        {
            view.AdjustZOrder(this);
        }
    }

    public void ResetItemZOrder(ItemView view)
    {
        if (view != null)
        {
            view.AdjustZOrder(this);
        }
    }

    /// <summary>
    /// Masks the views outside the part of the board on screen and unmasks those inside; pieces
    /// that are never masked keep their state.
    /// </summary>
    public void RereshAllCells()
    {
        foreach (KeyValuePair<ItemModel, ItemView> pair in _items)
        {
            ElementModel element = pair.Key as ElementModel;
            // Elements flagged IsGridUnMasked are skipped and keep whatever mask they have.
            if (element != null && element.IsGridUnMasked)
            {
                continue;
            }
            // An item is unmasked only when its whole range lies inside the active range, so a
            // multi-cell item partly off screen stays masked.
            pair.Value.isGridMasked = !_model.activeRange.Contains(pair.Key.range);
        }
        foreach (KeyValuePair<AdditionModel, Addition> pair in _additions)
        {
            // Additions are tested by their single cell.
            pair.Value.isGridMasked = !_model.activeRange.Contains(pair.Key.row, pair.Key.col);
        }
    }

    /// <summary>
    /// Renews the foam on the corners of the given cells and their edges.
    /// </summary>
    public void UpdateCornerItemViews(GridRange range)
    {
        // A range of n rows has n + 1 corner rows, so both loops run one past the max: rows 2 to 4
        // check corner rows 2 to 5.
        for (int row = range.minRow; row <= range.maxRow + 1; row++)
        {
            for (int col = range.minCol; col <= range.maxCol + 1; col++)
            {
                GridPosition corner = new GridPosition(row, col);
                int id = _cornerChecker.GetCornerId(row, col);
                int oldId;
                // A corner with no stored id reads as 0, so an empty corner that is still empty is
                // skipped.
                _cornerIds.TryGetValue(corner, out oldId);
                if (id == oldId)
                {
                    // Unchanged corners keep their existing object rather than being rebuilt.
                    continue;
                }
                GameObject old;
                if (_cornerItems.TryGetValue(corner, out old))
                {
                    _cornerItems.Remove(corner);
                    if (old != null)
                    {
                        Destroy(old);
                    }
                }
                // The new id is stored even when no object is created, so a corner whose
                // CreateCornerItem returned null is not retried until its id changes.
                _cornerIds[corner] = id;
                if (id == 0)
                {
                    // Id 0 means no foam: the old object is gone and nothing replaces it.
                    continue;
                }
                GameObject item = _cornerChecker.CreateCornerItem(id);
                if (item != null)
                {
                    GetHolder(GridHolderType.Foams).AddChild(item.transform);
                    // x is the column and y the row: corner (2, 3) lands at (2.5, 1.5), between
                    // four cells.
                    item.transform.localPosition = new Vector3(col - 0.5f, row - 0.5f, 0);
                    _cornerItems[corner] = item;
                }
            }
        }
    }

    /// <summary>
    /// Follows each road from its head, node by node along the exit sides, up to the first node
    /// still blocked by an addition, cotton candy or a waffle, and lights the nodes reached.
    /// </summary>
    public void CheckLightRoadLinked()
    {
        _linkedRoad.Clear();
        for (int row = 0; row < _model.rowSpan; row++)
        {
            for (int col = 0; col < _model.colSpan; col++)
            {
                CellModel cell = _model.GetCellAt(row, col);
                if (cell == null || !cell.HasRoadNode())
                {
                    continue;
                }
                RoadNodeModel.RoadNodeType type = cell.roadNodeModel.roadNodeType;
                // Only head nodes start a walk; every other node is lit only by being reached from
                // one.
                if (type == RoadNodeModel.RoadNodeType.Head || type == RoadNodeModel.RoadNodeType.CheckPointHead)
                {
                    FollowRoad(cell);
                }
            }
        }
        CheckRoadLight();
    }

    private void FollowRoad(CellModel cell)
    {
        // Each walk has its own visited set, which stops it on a loop of exit sides; two heads may
        // still walk the same nodes.
        HashSet<CellModel> visited = new HashSet<CellModel>();
        while (cell != null && cell.HasRoadNode() && !visited.Contains(cell) && !IsRoadBlocked(cell))
        {
            visited.Add(cell);
            _linkedRoad.Add(cell.roadNodeModel);
            // dir.x is the column step and dir.y the row step; a zero vector ends the road at this
            // node, which is still lit.
            Vector2 dir = DirectionUtil.dirToV2(cell.roadNodeModel.exitSide);
            if (dir == Vector2.zero)
            {
                break;
            }
            // The walk stops when the next cell is null, has no road node, was visited or is
            // blocked.
            cell = _model.GetCellAt(cell.row + (int)dir.y, cell.col + (int)dir.x);
        }
    }

    private static bool IsRoadBlocked(CellModel cell)
    {
        // A blocked node is neither lit nor passed, so every node after it stays dark.
        return cell.HasAddition() || (cell.element != null && (cell.element.isCottonCandy || cell.element.isWaffle));
    }

    /// <summary>
    /// Puts a light on every linked road node and takes it off the others.
    /// </summary>
    public void CheckRoadLight()
    {
        // The keys are copied first because entries are removed from _roadLights inside the loop.
        List<RoadNodeModel> lit = new List<RoadNodeModel>(_roadLights.Keys);
        for (int i = 0; i < lit.Count; i++)
        {
            if (!_linkedRoad.Contains(lit[i]))
            {
                GameObject light = _roadLights[lit[i]];
                _roadLights.Remove(lit[i]);
                if (light != null)
                {
                    Destroy(light);
                }
            }
        }
        for (int i = 0; i < _linkedRoad.Count; i++)
        {
            RoadNodeModel node = _linkedRoad[i];
            if (_roadLights.ContainsKey(node))
            {
                // Already lit nodes, and nodes listed twice in _linkedRoad, get no second light.
                continue;
            }
            GameObject light = AssetUtility.CreateLightRoad();
            GetHolder(GridHolderType.Road).AddChild(light.transform);
            // Placed at the node's cell, x being the column and y the row.
            light.transform.localPosition = new Vector3(node.col, node.row, 0);
            _roadLights[node] = light;
        }
    }
}
