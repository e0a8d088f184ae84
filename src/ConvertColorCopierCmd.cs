/// <summary>
/// A colour copier hit from the side by a coloured piece turns into a plain piece of that colour.
/// </summary>
public class ConvertColorCopierCmd : BaseCommand
{
    private CellModel _cell;
    private ElementColor _color;

    public ConvertColorCopierCmd(CellModel cell, ElementColor color)
    {
        _cell = cell;
        _color = color;
    }

    public override void Start()
    {
        base.Start();
        ElementModel copier = _cell.element;
        if (copier == null || copier.type != ElementType.ColorCopier)
        {
            return;
        }
        Element view = gridView.GetElement(copier);
        if (view != null)
        {
            EffectController.Current.PlayElimElementEffect(view);
        }
        Engine.Instance.ReplaceElement(copier, ElementModel.CreateJelly(_color), true, true);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
