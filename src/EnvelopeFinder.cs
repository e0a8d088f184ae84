/// <summary>
/// In a find-the-envelope level, goes for the layers still covering a hidden toy.
/// </summary>
public class EnvelopeFinder : TargetFinder
{
    public EnvelopeFinder()
    {
        _priority = FIND_TOYS;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        CollectionModel collection = cell.collectionModel;
        if (collection == null || collection.isCollected || !cell.HasAddition())
        {
            return 0;
        }
        bool isToy = collection.type == CollectionType.ToyUnicorn || collection.type == CollectionType.ToyDuck;
        return isToy ? _priority : 0;
    }
}
