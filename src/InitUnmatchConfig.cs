using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The colours the opening board is recoloured with when it starts with matches, "colorWeights"
/// indexed from red (index 0 is colour 1). It stands in for the generators' colours wherever the
/// level's colours are asked for.
/// </summary>
public class InitUnmatchConfig
{
    public Dictionary<ElementColor, int> colorWeights;

    public InitUnmatchConfig(MTJSONObject json)
    {
        colorWeights = new Dictionary<ElementColor, int>();
        MTJSONObject weights = json["colorWeights"];
        if (weights != null && weights.list != null)
        {
            for (int i = 0; i < weights.list.Count; i++)
            {
                colorWeights[(ElementColor)(i + 1)] = weights.list[i].i;
            }
        }
    }

    public MTJSONObject GetJsonData()
    {
        int count = 0;
        foreach (ElementColor color in colorWeights.Keys)
        {
            count = System.Math.Max(count, (int)color);
        }
        List<int> weights = new List<int>();
        for (int i = 1; i <= count; i++)
        {
            int weight;
            colorWeights.TryGetValue((ElementColor)i, out weight);
            weights.Add(weight);
        }
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("colorWeights", weights);
        return json;
    }
}
