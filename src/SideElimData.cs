/// <summary>
/// What a side elimination carries from the piece that caused it: its colour, which colour locks,
/// umbrellas and colour copiers react to.
/// </summary>
public class SideElimData
{
    public ElementColor color;

    public SideElimData(ElementColor color)
    {
        this.color = color;
    }
}
