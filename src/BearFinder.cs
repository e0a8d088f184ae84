/// <summary>
/// In a find-the-antique level, goes for the cells still hiding an antique: its box or the layers
/// over it.
/// </summary>
public class BearFinder : TargetFinder
{
    public BearFinder()
    {
        _priority = FIND_TOYS;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        CollectionModel collection = cell.collectionModel;
        if (collection == null || collection.isCollected || collection.type != CollectionType.Antique)
        {
            return 0;
        }
        bool covered = cell.HasAddition() || (cell.element != null && cell.element.isAntiqueBox);
        return covered ? _priority : 0;
    }
}
