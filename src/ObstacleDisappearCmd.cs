/// <summary>
/// An obstacle taken off its cell without a hit, like a bubble that floats away: its view plays
/// its leaving and goes.
/// </summary>
public class ObstacleDisappearCmd : BaseCommand
{
    private ObstacleModel _obstacle;

    public ObstacleDisappearCmd(ObstacleModel obstacle)
    {
        _obstacle = obstacle;
    }

    public override void Start()
    {
        base.Start();
        Obstacle view = gridView.GetObstacle(_obstacle);
        if (view == null)
        {
            return;
        }
        if (_obstacle.type == ObstacleType.Bubble)
        {
            view.ShowDisappearAnim();
        }
        else
        {
            view.OnHPChange();
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
