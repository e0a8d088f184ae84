using System.Collections.Generic;

/// <summary>
/// Clears one match at once, when it is queued (so the side hits it causes are known before the
/// engine sends them off), and shows its score where its special piece is born. The special piece
/// takes the cell of the piece it replaces, or is born later when a square bomb stands there; a
/// match of magic-mirror pieces sets its special piece off on the spot instead.
/// </summary>
public class MatchCmd : BaseCommand
{
    private MatchInfo _info;
    private int _score;

    public MatchCmd(MatchInfo info, int score)
    {
        _info = info;
        _score = score;
    }

    public override void Start()
    {
        base.Start();
        List<CellModel> cells = _info.matchCells;
        CellModel bornCell = _info.complexFixedCell;
        ElementModel complex = _info.complex;
        ElementColor color = cells[0].showedColor;
        bool isMirror = color == ElementColor.MagicMirror;
        bool bornNow = complex != null && !isMirror && bornCell.CanCellFormComplex();
        if (complex != null && !isMirror && !bornNow && bornCell.CanDelayFormComplex())
        {
            Engine.Instance.AddDelayBornElement(bornCell.element, complex);
        }

        CellModel jamSourceCell = Engine.Instance.hasJamInCellArrays(cells);
        for (int i = 0; i < cells.Count; i++)
        {
            Engine.Instance.EliminateCell(cells[i], ElimSource.Match, false, jamSourceCell);
            Engine.Instance.SetCellRecvDelayTime(cells[i], RECV_DELAY);
        }

        CellModel scoreCell = bornCell != null ? bornCell : cells[cells.Count / 2];
        if (bornNow && bornCell.element == null)
        {
            complex.SetPosition(bornCell.row, bornCell.col);
            bornCell.AddElement(complex);
            complex.InitMinPosWeights(bornCell);
            Element view = AssetUtility.CreateElement(complex, !gridModel.IsActiveCell(bornCell));
            gridView.AddItem(view);
            EffectController.Current.PlayComplexBornEffect(view);
        }
        else if (complex != null && isMirror)
        {
            SetMirrorOff(complex, jamSourceCell);
        }
        EffectController.Current.ShowElimScore(scoreCell.row, scoreCell.col, _score, color, 1);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }

    private void SetMirrorOff(ElementModel complex, CellModel jamSourceCell)
    {
        switch ((BombType)complex.subType)
        {
            case BombType.Horizontal:
            case BombType.Vertical:
                Engine.Instance.TriggerBarExplode(_info.complexFixedCell, (BombType)complex.subType, jamSourceCell);
                break;
            case BombType.Square:
                Engine.Instance.TriggerSquareExplodeMagicMirror(_info);
                break;
            case BombType.Cross:
                Engine.Instance.TriggerCrossExplodeMagicMirror(_info);
                break;
            case BombType.Color:
                Engine.Instance.EliminateColorAndColorMagicMirror(_info);
                break;
        }
    }
}
