/// <summary>
/// An umbrella hit from the side by a colour it still holds loses that colour; it breaks when it
/// has none left.
/// </summary>
public class ElimUmbrellaCmd : ElimElementCmd
{
    private ElementColor _color;

    public ElimUmbrellaCmd(ElementModel element, ElementColor color) : base(element)
    {
        _color = color;
    }

    public override void Start()
    {
        _element.umbrellaColors.Remove(_color);
        base.Start();
    }
}
