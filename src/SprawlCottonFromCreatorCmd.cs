/// <summary>
/// Cotton candy made by a cotton candy machine next to the cell, when there is no cotton candy on
/// the board to spread: the machine shows it sends it out.
/// </summary>
public class SprawlCottonFromCreatorCmd : SprawlCottonCmd
{
    public SprawlCottonFromCreatorCmd(CellModel cell) : base(cell)
    {
    }

    protected override void ShowSpread(Element view)
    {
        base.ShowSpread(view);
        for (int i = 0; i < Engine.SIDE_DIRECTIONS.Length; i++)
        {
            CellModel side = gridModel.GetActiveCellAt(_cell.row + (int)Engine.SIDE_DIRECTIONS[i].y, _cell.col + (int)Engine.SIDE_DIRECTIONS[i].x);
            if (side != null && side.element != null && side.element.type == ElementType.CottonCandyCreator)
            {
                Element creator = gridView.GetElement(side.element);
                if (creator != null)
                {
                    creator.ShowClickAnim();
                }
            }
        }
    }
}
