/// <summary>
/// The spoon booster: after its strike the chosen cell takes one spoon hit, which gets through to
/// whatever the cell holds on top.
/// </summary>
public class UseSpoonCmd : BaseCommand
{
    private const float STRIKE_TIME = 0.5f;

    private CellModel _cell;
    private float _time;
    private bool _isHit;

    public UseSpoonCmd(CellModel cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        base.Start();
        SoundManager.Instance.Hammering();
        Element view = gridView.GetElement(_cell.element);
        if (view != null)
        {
            view.ShowShakeAnim();
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isHit && _time >= STRIKE_TIME)
        {
            _isHit = true;
            Engine.Instance.DoUseSpoon(_cell);
            HitCell(_cell, ElimSource.Spoon, Engine.Instance.hasJamInCells(_cell));
            Engine.Instance.StartSideEliminate();
        }
        if (_isHit && _time >= STRIKE_TIME + RECV_DELAY)
        {
            Done();
        }
    }
}
