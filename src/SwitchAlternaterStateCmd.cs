/// <summary>
/// At the end of a round every alternater on screen switches: a shut one (invincible) opens, an
/// open one shuts.
/// </summary>
public class SwitchAlternaterStateCmd : BaseCommand
{
    private CellModel[] _cells;

    public SwitchAlternaterStateCmd(CellModel[] cells)
    {
        _cells = cells;
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < _cells.Length; i++)
        {
            ElementModel alternater = _cells[i].element;
            if (alternater == null || alternater.type != ElementType.Alternater)
            {
                continue;
            }
            alternater.subType = alternater.subType == 0 ? 1 : 0;
            alternater.ResetProperties();
            RefreshView(alternater);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
