using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One camera point of a board: the cell ("row", "col") at the bottom left of the part the camera
/// shows there.
/// </summary>
public class GridCameraPointConfig
{
    public int row;
    public int col;

    public GridCameraPointConfig(Dictionary<string, MTJSONObject> json)
    {
        row = json["row"].i;
        col = json["col"].i;
    }
}
