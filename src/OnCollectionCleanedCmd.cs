/// <summary>
/// A hidden collection has been found (its flight to the targets already plays): it counts for the
/// level's collection target of its type.
/// </summary>
public class OnCollectionCleanedCmd : BaseCommand
{
    private CollectionModel _collection;

    public OnCollectionCleanedCmd(CollectionModel collection)
    {
        _collection = collection;
    }

    public override void Start()
    {
        base.Start();
        LevelController.Current.level.TryAddElimItemToTargets(ItemType.Collection, (int)_collection.type);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }
}
