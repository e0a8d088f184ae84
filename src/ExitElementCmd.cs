/// <summary>
/// A piece leaving the board by an exit: its view flies to the level target it counted for, or
/// leaves when it counted for none.
/// </summary>
public class ExitElementCmd : BaseCommand
{
    private ElementModel _element;
    private int _targetIndex;

    public ExitElementCmd(ElementModel element, int targetIndex)
    {
        _element = element;
        _targetIndex = targetIndex;
    }

    public override void Start()
    {
        base.Start();
        Element view = gridView.GetElement(_element);
        if (view == null)
        {
            return;
        }
        if (_targetIndex >= 0)
        {
            gridView.RemoveFromMap(view);
            EffectController.Current.ExitElementFlyToTargetByCurve(view.gameObject, _targetIndex);
        }
        else
        {
            gridView.DestroyItem(view, true);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
