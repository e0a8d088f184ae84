/// <summary>
/// Cotton candy spreads into a cell next to it: the piece there turns into cotton candy, and the
/// foam on the corners around it is renewed.
/// </summary>
public class SprawlCottonCmd : BaseCommand
{
    protected CellModel _cell;

    public SprawlCottonCmd(CellModel cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        base.Start();
        if (_cell.element == null)
        {
            return;
        }
        ElementModel cotton = ElementModel.CreateCottonCandy();
        Engine.Instance.ReplaceElement(_cell.element, cotton, true, true);
        LevelController.Current.level.TryAddReqItemToTargets(ItemType.Element, (int)ElementType.CottonCandy);
        gridView.UpdateCornerItemViews(new GridRange(_cell.row - 1, _cell.col - 1, 3, 3));
        ShowSpread(gridView.GetElement(cotton));
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }

    protected virtual void ShowSpread(Element view)
    {
        if (view != null)
        {
            view.ShowGroup();
        }
        SoundManager.Instance.ElimCotton();
    }
}
