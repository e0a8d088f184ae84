/// <summary>
/// Two coloured square bombs swapped together: one 5x5 blast where the swapped piece landed.
/// </summary>
public class ElimSquareSquareCmd : ElimSquareNoColorCmd
{
    private ElementModel _other;

    public ElimSquareSquareCmd(ElementModel em1, ElementModel em2) : base(em1.row, em1.col, 2, em1)
    {
        _other = em2;
    }

    protected override void ShowStart()
    {
        ClearDeadPiece(_element);
        ClearDeadPiece(_other);
        EffectController.Current.ShowSquareWithSquare(_row, _col, _other.row, _other.col, _color);
    }
}
