/// <summary>
/// The level's settings for the target finders of fish and fireworks, from its seed's config.
/// </summary>
public class FishTargetFinderModel
{
    public ElementType forcedElement;

    public ObstacleType forcedObstacle;

    public bool priorityBasedOnRemainNum;

    public FishTargetFinderModel(FishTargetFinderConfig conf)
    {
        forcedElement = conf.forcedElement;
        forcedObstacle = conf.forcedObstacle;
        priorityBasedOnRemainNum = conf.priorityBasedOnRemainNum;
    }
}
