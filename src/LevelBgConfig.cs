using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the maps config's "level_bg" list: background id for the levels startLv..endLv.
/// </summary>
public class LevelBgConfig
{
    public int id;
    public int startLv;
    public int endLv;

    public LevelBgConfig(Dictionary<string, MTJSONObject> dict)
    {
        id = dict["id"].i;
        startLv = dict["startLv"].i;
        endLv = dict["endLv"].i;
    }

    public bool InCurrentZone(int lv)
    {
        return lv >= startLv && lv <= endLv;
    }
}
