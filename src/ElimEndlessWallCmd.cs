/// <summary>
/// An endless well is never used up: each hit counts (the engine has counted it) and the well
/// stands again at full strength in its cells.
/// </summary>
public class ElimEndlessWallCmd : ElimElementCmd
{
    public ElimEndlessWallCmd(ElementModel element) : base(element)
    {
    }

    public override void Start()
    {
        _element.hp = _element.maxHp;
        GridRange range = _element.range;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = gridModel.GetCellAt(row, col);
                if (cell != null && cell.element == null)
                {
                    cell.AddElement(_element);
                }
            }
        }
        base.Start();
    }
}
