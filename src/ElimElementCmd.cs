/// <summary>
/// A piece that took a hit: its view shows the hit (and its break once it is dead), and the
/// command lasts until its cleared cells may refill. targetIndex is the level target the piece
/// counted for, or -1; the engine has already sent the piece's copy flying there.
/// </summary>
public class ElimElementCmd : BaseCommand
{
    protected ElementModel _element;

    public ElimElementCmd(ElementModel element, int targetIndex = -1)
    {
        _element = element;
    }

    public override void Start()
    {
        base.Start();
        Element view = gridView.GetElement(_element);
        if (view != null)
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
