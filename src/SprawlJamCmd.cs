using QuabeRex.Utils;

/// <summary>
/// Jam reaching a cell: after the delay of its flight the cell shows its jam.
/// </summary>
public class SprawlJamCmd : BaseCommand
{
    private CellModel _cell;
    private float _delay;
    private float _time;

    public SprawlJamCmd(CellModel cell, float delay)
    {
        _cell = cell;
        _delay = delay;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time < _delay)
        {
            return;
        }
        Done();
        JamView view = AssetUtility.CreateJamView(_cell, !gridModel.IsActiveCell(_cell));
        gridView.GetHolder(GridHolderType.Jams).AddChild(view.transform);
        EffectController.Current.ShowJamSpreadEffect(_cell.row, _cell.col);
    }
}
