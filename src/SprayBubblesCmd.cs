/// <summary>
/// A bubble nozzle on the board that is ready sprays bubbles round the pieces of its target cells.
/// </summary>
public class SprayBubblesCmd : BaseCommand
{
    private ElementModel _nozzle;
    private CellModel[] _targets;

    public SprayBubblesCmd(ElementModel nozzle, CellModel[] targets)
    {
        _nozzle = nozzle;
        _targets = targets;
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < _targets.Length; i++)
        {
            WrapInBubble(_targets[i]);
        }
        Element view = gridView.GetElement(_nozzle);
        if (view != null)
        {
            view.OnTriggerCDChange();
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }

    /// <summary>
    /// Puts a bubble round the piece of a cell that can take one; a level that counts bubbles
    /// wants one more. Returns the bubble's view, or null when the cell takes none.
    /// </summary>
    public static Obstacle WrapInBubble(CellModel cell)
    {
        if (!cell.CanBubbled)
        {
            return null;
        }
        ObstacleModel bubble = ObstacleModel.CreateBubble();
        bubble.SetPosition(cell.row, cell.col);
        cell.AddObstacle(bubble);
        LevelController.Current.level.TryAddReqItemToTargets(ItemType.Obstacle, (int)ObstacleType.Bubble);
        Obstacle view = AssetUtility.CreateObstacle(bubble, !gridModel.IsActiveCell(cell));
        gridView.AddItem(view);
        return view;
    }
}
