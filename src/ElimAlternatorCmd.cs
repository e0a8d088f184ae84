/// <summary>
/// An alternater hit while open: it shows the hit like any piece; while shut it is invincible
/// and takes none.
/// </summary>
public class ElimAlternatorCmd : ElimElementCmd
{
    public ElimAlternatorCmd(ElementModel element, int targetIndex) : base(element, targetIndex)
    {
    }
}
