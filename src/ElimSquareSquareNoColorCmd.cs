using UnityEngine;

/// <summary>
/// Two area bombs swapped together: one bigger blast where the swapped piece landed, 5x5 for
/// square bombs and 7x7 for two cross bombs.
/// </summary>
public class ElimSquareSquareNoColorCmd : ElimSquareNoColorCmd
{
    private ElementModel _other;

    public ElimSquareSquareNoColorCmd(ElementModel em1, ElementModel em2)
        : base(em1.row, em1.col, (em1.isCrossBomb && em2.isCrossBomb) ? 3 : 2, em1)
    {
        _other = em2;
    }

    protected override void ShowStart()
    {
        ClearDeadPiece(_other);
        EffectController.Current.ShowCommonCombination(new Vector3(_col, _row, 0));
        base.ShowStart();
    }
}
