/// <summary>
/// A collection placed for one play: its type, its lower-left cell and span, and whether it has
/// been found.
/// </summary>
public class CollectionModel
{
    public CollectionType type;

    public int row;

    public int col;

    public int rowSpan;

    public int colSpan;

    public bool isCollected;

    public CollectionModel(CollectionConfig conf)
    {
        type = conf.type;
        row = conf.row;
        col = conf.col;
        rowSpan = conf.rowSpan;
        colSpan = conf.colSpan;
    }
}
