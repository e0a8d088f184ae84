using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// The fairy's ship sails when it is hit: along its road, node by node by each node's exit side,
/// up to the first node still blocked (by a layer, cotton candy or a waffle), a checkpoint's end or
/// the destination, where reaching the destination counts for the level. The ship stays whole: it
/// stands again at the end of its sail and the piece there takes its old cell. One sail runs at a
/// time; Check hands it out, or null while the ship is sailing or there is none.
/// </summary>
public class SailingCmd : BaseCommand
{
    private const float NODE_TIME = 0.3f;

    private static SailingCmd s_instance;

    private ElementModel _fairy;
    private List<CellModel> _path = new List<CellModel>();
    private float _time;

    private SailingCmd(ElementModel fairy)
    {
        _fairy = fairy;
    }

    public static BaseCommand Check()
    {
        if (s_instance != null)
        {
            return null;
        }
        ElementFairy ship = LevelController.Current.currGridView.GetShip();
        if (ship == null)
        {
            return null;
        }
        s_instance = new SailingCmd(ship.element);
        return s_instance;
    }

    public static void ClearInstance()
    {
        s_instance = null;
    }

    public override void Start()
    {
        base.Start();
        GridModel grid = gridModel;
        CellModel start = grid.GetCellAt(_fairy.row, _fairy.col);
        CellModel cell = start;
        while (cell.HasRoadNode() && !IsEnd(cell.roadNodeModel.roadNodeType, cell == start))
        {
            Vector2 dir = DirectionUtil.dirToV2(cell.roadNodeModel.exitSide);
            CellModel next = grid.GetCellAt(cell.row + (int)dir.y, cell.col + (int)dir.x);
            if (dir == Vector2.zero || next == null || !next.HasRoadNode() || IsBlocked(next) || _path.Contains(next))
            {
                break;
            }
            _path.Add(next);
            cell = next;
        }

        _fairy.hp = _fairy.maxHp;
        ElementModel displaced = cell != start ? cell.element : null;
        if (displaced != null)
        {
            Engine.Instance.ReplaceCellElement(start, displaced);
            Element displacedView = gridView.GetElement(displaced);
            if (displacedView != null)
            {
                displacedView.transform.SetPositionXY(start.col, start.row, true);
            }
        }
        else if (cell != start && start.element == null)
        {
            Engine.Instance.SetCellRecvDelayTime(start, RECV_DELAY);
        }
        cell.ReplaceElement(_fairy);
        _fairy.SetPosition(cell.row, cell.col);
        cell.ForbidToReceive();
        if (cell.roadNodeModel != null && cell.roadNodeModel.roadNodeType == RoadNodeModel.RoadNodeType.Destination)
        {
            LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, (int)ElementType.Fairy, _fairy.color);
        }

        Element view = gridView.GetElement(_fairy);
        if (view != null && _path.Count > 0)
        {
            MTFiniteTimeAction[] moves = new MTFiniteTimeAction[_path.Count];
            for (int i = 0; i < _path.Count; i++)
            {
                moves[i] = new MTMoveTo(NODE_TIME, new Vector3(_path[i].col, _path[i].row, view.transform.localPosition.z));
            }
            view.RunActions(moves);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time >= _path.Count * NODE_TIME + RECV_DELAY)
        {
            s_instance = null;
            gridView.ResetItemZOrder(gridView.GetElement(_fairy));
            Done();
        }
    }

    private static bool IsEnd(RoadNodeModel.RoadNodeType type, bool isStart)
    {
        return type == RoadNodeModel.RoadNodeType.Destination || (!isStart && type == RoadNodeModel.RoadNodeType.CheckPointTail);
    }

    private static bool IsBlocked(CellModel cell)
    {
        return cell.HasAddition() || (cell.element != null && (cell.element.isCottonCandy || cell.element.isWaffle));
    }
}
