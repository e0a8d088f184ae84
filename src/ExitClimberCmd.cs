/// <summary>
/// A balloon at the top of its column floats off the board: it counts for the level's balloon
/// target (a balloon flies there) and its cell is freed to refill.
/// </summary>
public class ExitClimberCmd : BaseCommand
{
    private CellModel _cell;

    public ExitClimberCmd(CellModel cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        base.Start();
        ElementModel climber = _cell.element;
        if (climber == null || climber.type != ElementType.Climber)
        {
            return;
        }
        int targetIndex = LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, (int)climber.type, climber.color);
        Element view = gridView.GetElement(climber);
        Engine.Instance.ElementDisappear(_cell);
        if (view != null && targetIndex >= 0)
        {
            view.ShowCollectAnim(targetIndex);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
