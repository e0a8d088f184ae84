/// <summary>
/// A colour lock hit by its own colour: it shows the hit like any piece and opens once its
/// layers are gone.
/// </summary>
public class ElimLockCmd : ElimElementCmd
{
    public ElimLockCmd(ElementModel element, int targetIndex) : base(element, targetIndex)
    {
    }
}
