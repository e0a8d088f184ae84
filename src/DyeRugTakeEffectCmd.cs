/// <summary>
/// A dye rug dyes the plain piece standing on it the rug's colour.
/// </summary>
public class DyeRugTakeEffectCmd : BaseCommand
{
    private CellModel _cell;

    public DyeRugTakeEffectCmd(CellModel cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        base.Start();
        ElementModel element = _cell.element;
        if (element == null || _cell.dyeRug == null || !element.CanDyeing())
        {
            return;
        }
        element.color = _cell.dyeRug.color;
        RefreshView(element);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
