using System.Collections.Generic;

/// <summary>
/// Goes for cells holding certain items, worth its Priority (DEFAULT_CERTAIN_ITEMS unless set).
/// A cell counts when it meets every kind given: an obstacle of one of the obstacle types, an
/// element of one of the element types, an addition of one of the addition types and a hidden
/// collection of one of the collection types; a kind given as None or null asks nothing. So a mice
/// finder goes for mice boxes with a mouse inside, and a finder given obstacles and music notes for
/// obstacles that hold a music note.
/// </summary>
public class CertainItemsFinder : TargetFinder
{
    private HashSet<ObstacleType> _obstacleTypes;
    private HashSet<ElementType> _elementTypes;
    private HashSet<AdditionType> _additionTypes;
    private HashSet<CollectionType> _collectionTypes;

    public CertainItemsFinder(ElementType elementType, ObstacleType obstacleType, AdditionType additionType, CollectionType collectionType)
        : this(obstacleType == ObstacleType.None ? null : new HashSet<ObstacleType>() { obstacleType },
               elementType == ElementType.None ? null : new HashSet<ElementType>() { elementType },
               additionType == AdditionType.None ? null : new HashSet<AdditionType>() { additionType },
               collectionType == CollectionType.None ? null : new HashSet<CollectionType>() { collectionType })
    {
    }

    public CertainItemsFinder(HashSet<ObstacleType> obstacleTypes, HashSet<ElementType> elementTypes, HashSet<AdditionType> additionTypes, HashSet<CollectionType> collectionTypes)
    {
        _obstacleTypes = obstacleTypes;
        _elementTypes = elementTypes;
        _additionTypes = additionTypes;
        _collectionTypes = collectionTypes;
        _priority = DEFAULT_CERTAIN_ITEMS;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (_obstacleTypes != null && (cell.obstacle == null || !_obstacleTypes.Contains(cell.obstacle.type)))
        {
            return 0;
        }
        if (_elementTypes != null && (cell.element == null || !_elementTypes.Contains(cell.element.type)))
        {
            return 0;
        }
        if (_additionTypes != null && (cell.addition == null || !_additionTypes.Contains(cell.addition.type)))
        {
            return 0;
        }
        if (_collectionTypes != null)
        {
            CollectionModel collection = cell.collectionModel;
            if (collection == null || collection.isCollected || !_collectionTypes.Contains(collection.type))
            {
                return 0;
            }
        }
        return _priority;
    }
}
