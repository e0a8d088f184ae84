/// <summary>
/// A cross bomb swapped with a striped or square bomb, or the cross bomb of a magic-mirror match:
/// row blasts on three rows and column blasts on three columns around its cell.
/// </summary>
public class ElimSquareStripedCmd : BaseCommand
{
    private int _row;
    private int _col;
    private ElementModel _em1;
    private ElementModel _em2;
    private CellModel _jamSourceCell;
    private float _time;
    private bool _isFired;

    public ElimSquareStripedCmd(int row, int col)
    {
        _row = row;
        _col = col;
    }

    public ElimSquareStripedCmd(ElementModel em1, ElementModel em2, CellModel jamSourceCell) : this(em1.row, em1.col)
    {
        _em1 = em1;
        _em2 = em2;
        _jamSourceCell = jamSourceCell;
    }

    public override void Start()
    {
        base.Start();
        ClearDeadPiece(_em1);
        ClearDeadPiece(_em2);
        EffectController.Current.ShowEightDirectionBombEffect(ElementColor.None, _row, _col);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (!_isFired && _time >= RECV_DELAY)
        {
            _isFired = true;
            ElimStripedStripedCmd.FireLines(_row, _col, 1, _jamSourceCell);
            Done();
        }
    }
}
