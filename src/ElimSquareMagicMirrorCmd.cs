/// <summary>
/// The square bomb a match of magic-mirror pieces would form, set off at once where it would have
/// been born: a 3x3 blast.
/// </summary>
public class ElimSquareMagicMirrorCmd : ElimSquareNoColorCmd
{
    public ElimSquareMagicMirrorCmd(MatchInfo info) : base(info.complexFixedCell.row, info.complexFixedCell.col, 1, null)
    {
        _color = ElementColor.MagicMirror;
    }
}
