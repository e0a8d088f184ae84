/// <summary>
/// A scared mouse with no other box to run to peeks out of its box and hides in it again.
/// </summary>
public class MouseMoveBackCmd : MouseMoveCmd
{
    public MouseMoveBackCmd(MouseModel mouse, MiceHelper miceHelper) : base(mouse, miceHelper)
    {
    }

    public override void Start()
    {
        ShowRun(_mouse.fromCell, "_back");
    }
}
