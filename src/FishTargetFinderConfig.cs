using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A seed's "fishTargetFinder": the element ("forcedElement") and obstacle ("forcedObstacle")
/// types fish and fireworks must go for first, and whether collect targets with more left to
/// collect come first ("priorityBasedOnRemainNum"). Missing keys mean none and no.
/// </summary>
public class FishTargetFinderConfig
{
    public ElementType forcedElement;

    public ObstacleType forcedObstacle;

    public bool priorityBasedOnRemainNum;

    public FishTargetFinderConfig(Dictionary<string, MTJSONObject> json)
    {
        if (json.ContainsKey("forcedElement"))
        {
            forcedElement = (ElementType)json["forcedElement"].i;
        }
        if (json.ContainsKey("forcedObstacle"))
        {
            forcedObstacle = (ObstacleType)json["forcedObstacle"].i;
        }
        if (json.ContainsKey("priorityBasedOnRemainNum"))
        {
            priorityBasedOnRemainNum = json["priorityBasedOnRemainNum"].b;
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("forcedElement", (int)forcedElement);
        json.Add("forcedObstacle", (int)forcedObstacle);
        json.Add("priorityBasedOnRemainNum", priorityBasedOnRemainNum);
        return json;
    }
}
