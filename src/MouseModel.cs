/// <summary>
/// A mouse leaving the mice box it hid in: the mouse's collection, the cell it leaves and the cell
/// it runs to (the same cell when it has nowhere to go).
/// </summary>
public class MouseModel
{
    public CollectionModel mouse;

    public CellModel fromCell;

    public CellModel toCell;

    public MouseModel(CollectionModel mouse, CellModel fromCell)
    {
        this.mouse = mouse;
        this.fromCell = fromCell;
        toCell = fromCell;
    }
}
