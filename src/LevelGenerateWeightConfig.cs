using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The level's colour weights, "colorWeights", indexed from red (index 0 is colour 1). Generators
/// take them unless they use their own, and colourless pieces on the board are dyed by them.
/// </summary>
public class LevelGenerateWeightConfig
{
    public int[] colorWeights;

    public LevelGenerateWeightConfig(Dictionary<string, MTJSONObject> json)
    {
        List<MTJSONObject> list = json["colorWeights"].list;
        colorWeights = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            colorWeights[i] = list[i].i;
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("colorWeights", new List<int>(colorWeights));
        return json;
    }
}
