/// <summary>
/// An obstacle that lost a layer: its view shows the break (and leaves once the obstacle is gone),
/// and one that counted for a level target sends a copy there.
/// </summary>
public class BreakObstacleCmd : BaseCommand
{
    private ObstacleModel _obstacle;
    private int _targetIndex;

    public BreakObstacleCmd(ObstacleModel obstacle, int targetIndex)
    {
        _obstacle = obstacle;
        _targetIndex = targetIndex;
    }

    public override void Start()
    {
        base.Start();
        Obstacle view = gridView.GetObstacle(_obstacle);
        if (view == null)
        {
            return;
        }
        if (_targetIndex >= 0)
        {
            view.ShowCollectAnim(_targetIndex);
        }
        view.OnHPChange();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
