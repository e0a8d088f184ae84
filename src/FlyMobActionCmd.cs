/// <summary>
/// A fly mob attacks a jelly or bomb of its own colour: it takes that piece's place, leaving the
/// cell it came from (none when it comes from the waiting platform) free to refill.
/// </summary>
public class FlyMobActionCmd : BaseCommand
{
    private ElementModel _flyMob;
    private CellModel _from;
    private CellModel _to;

    public FlyMobActionCmd(ElementModel flyMob, CellModel from, CellModel to)
    {
        _flyMob = flyMob;
        _from = from;
        _to = to;
    }

    public override void Start()
    {
        base.Start();
        if (_from != null && _from.element == _flyMob)
        {
            gridView.DestroyItem(gridView.GetElement(_flyMob), true);
            _from.RemoveElement();
        }
        if (_to.element == null)
        {
            _flyMob.SetPosition(_to.row, _to.col);
            _to.AddElement(_flyMob);
            gridView.AddItem(AssetUtility.CreateElement(_flyMob, !gridModel.IsActiveCell(_to)));
            return;
        }
        Engine.Instance.ReplaceElement(_to.element, _flyMob, true, true);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
