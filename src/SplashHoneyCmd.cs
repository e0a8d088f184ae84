/// <summary>
/// A broken honey jar splashes honey along its row (horizontal jar) or its column (vertical jar):
/// its own cell and up to four cells each way, nine in all, each cell that can take honey.
/// </summary>
public class SplashHoneyCmd : BaseCommand
{
    private const int REACH = 4;

    private ElementModel _element;

    public SplashHoneyCmd(ElementModel element)
    {
        _element = element;
    }

    public override void Start()
    {
        base.Start();
        bool vertical = _element.subType == (int)HoneyJarType.Vertical;
        for (int i = -REACH; i <= REACH; i++)
        {
            CellModel cell = gridModel.GetActiveCellAt(_element.row + (vertical ? i : 0), _element.col + (vertical ? 0 : i));
            if (cell != null)
            {
                Engine.Instance.SplashHoney(cell);
            }
        }
        EffectController.Current.ShowSplashHoneyEffect(_element.row, _element.col, vertical ? 90 : 0);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
