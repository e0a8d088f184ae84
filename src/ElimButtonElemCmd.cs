/// <summary>
/// A button hit: it shows the hit like any piece, and the conveyor it holds runs again once it
/// is gone.
/// </summary>
public class ElimButtonElemCmd : ElimElementCmd
{
    public ElimButtonElemCmd(ElementModel element, int targetIndex) : base(element, targetIndex)
    {
    }
}
