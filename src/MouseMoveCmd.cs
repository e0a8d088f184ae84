/// <summary>
/// A scared mouse runs from its mice box to another: the boxes play the run, and once it is over
/// the mouse hides in the new box.
/// </summary>
public class MouseMoveCmd : BaseCommand
{
    public const float RUN_TIME = 0.8f;

    protected MouseModel _mouse;
    protected MiceHelper _miceHelper;
    private float _time;

    public MouseMoveCmd(MouseModel mouse, MiceHelper miceHelper)
    {
        _mouse = mouse;
        _miceHelper = miceHelper;
    }

    public override void Start()
    {
        base.Start();
        ShowRun(_mouse.fromCell, "_out");
        ShowRun(_mouse.toCell, "_in");
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time < RUN_TIME)
        {
            return;
        }
        _miceHelper.OnMouseArrived(_mouse);
        Done();
        UpdateBox(_mouse.fromCell);
        UpdateBox(_mouse.toCell);
    }

    protected static void ShowRun(CellModel cell, string suffix)
    {
        Element view = gridView.GetElement(cell.element);
        if (view != null)
        {
            view.ShowMouseMoveAnim(suffix);
        }
    }

    private static void UpdateBox(CellModel cell)
    {
        RefreshView(cell.element);
    }
}
