using QuabeRex.Utils;

/// <summary>
/// One cell of a grid in the level data. Every key is optional: "element", "obstacle", "addition"
/// and "collection" hold their configs; "teleId" pairs teleporters (odd in, even out);
/// "generatorId" names the generator that drops pieces in (-1 none); "direction" is the fall
/// direction (default down); "shaft", "exit", "fill", "jam" and "climber" are flags;
/// "cameraTarget" and "cameraMoveToId" tie the cell to camera points; "conveyor", "roadNode" and
/// "dyeRug" are kept as written for their models to read.
/// </summary>
public class CellConfig
{
    public ElementConfig element;

    public ObstacleConfig obstacle;

    public AdditionConfig addition;

    public CollectionConfig collection;

    public MTJSONObject conveyor;

    public MTJSONObject roadNode;

    public MTJSONObject dyeRug;

    public int generatorId = -1;

    public int teleporterId;

    public Direction direction = Direction.Down;

    public bool isShaft;

    public bool isExit;

    public bool isFill;

    public bool hasJam;

    public bool isClimber;

    public int cameraTarget;

    public int cameraMoveToId;

    public CellConfig(int row, int col, MTJSONObject json)
    {
        if (json["element"] != null)
        {
            element = new ElementConfig(json["element"]);
        }
        if (json["obstacle"] != null)
        {
            obstacle = new ObstacleConfig(json["obstacle"]);
        }
        if (json["addition"] != null)
        {
            addition = new AdditionConfig(json["addition"]);
        }
        if (json["collection"] != null)
        {
            collection = new CollectionConfig(row, col, json["collection"]);
        }
        conveyor = json["conveyor"];
        roadNode = json["roadNode"];
        dyeRug = json["dyeRug"];
        generatorId = json.GetInt("generatorId", -1);
        teleporterId = json.GetInt("teleId", 0);
        direction = (Direction)json.GetInt("direction", (int)Direction.Down);
        isShaft = json.GetBool("shaft");
        isExit = json.GetBool("exit");
        isFill = json.GetBool("fill");
        hasJam = json.GetBool("jam");
        isClimber = json.GetBool("climber");
        cameraTarget = json.GetInt("cameraTarget", 0);
        cameraMoveToId = json.GetInt("cameraMoveToId", 0);
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        if (element != null)
        {
            json.Add("element", element.GetJsonData());
        }
        if (obstacle != null)
        {
            json.Add("obstacle", obstacle.GetJsonData());
        }
        if (addition != null)
        {
            json.Add("addition", addition.GetJsonData());
        }
        if (collection != null)
        {
            json.Add("collection", collection.GetJsonData());
        }
        if (conveyor != null)
        {
            json.Add("conveyor", conveyor);
        }
        if (roadNode != null)
        {
            json.Add("roadNode", roadNode);
        }
        if (dyeRug != null)
        {
            json.Add("dyeRug", dyeRug);
        }
        if (generatorId != -1)
        {
            json.Add("generatorId", generatorId);
        }
        if (teleporterId != 0)
        {
            json.Add("teleId", teleporterId);
        }
        if (direction != Direction.Down)
        {
            json.Add("direction", (int)direction);
        }
        if (isShaft)
        {
            json.Add("shaft", true);
        }
        if (isExit)
        {
            json.Add("exit", true);
        }
        if (isFill)
        {
            json.Add("fill", true);
        }
        if (hasJam)
        {
            json.Add("jam", true);
        }
        if (isClimber)
        {
            json.Add("climber", true);
        }
        if (cameraTarget != 0)
        {
            json.Add("cameraTarget", cameraTarget);
        }
        if (cameraMoveToId != 0)
        {
            json.Add("cameraMoveToId", cameraMoveToId);
        }
        return json;
    }
}
