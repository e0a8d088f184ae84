using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One piece a generator may drop: "type", "subType", "weight", and the colour weights indexed
/// from red (index 0 is colour 1). Unless "useCustom" is set, the colour weights are the level's,
/// set by GeneratorConfig.SetLevelColorWeight.
/// </summary>
public class GeneratorElementConfig
{
    public ElementType type;

    public int subType;

    public int weight;

    public bool useCustom;

    public int[] colorWeights;

    public GeneratorElementConfig(MTJSONObject json)
    {
        type = (ElementType)json.GetInt("type");
        subType = json.GetInt("subType", 0);
        weight = json.GetInt("weight", 0);
        useCustom = json.GetBool("useCustom");
        MTJSONObject weights = json["colorWeights"];
        if (weights != null && weights.list != null)
        {
            colorWeights = new int[weights.list.Count];
            for (int i = 0; i < colorWeights.Length; i++)
            {
                colorWeights[i] = weights.list[i].i;
            }
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        if (subType != 0)
        {
            json.Add("subType", subType);
        }
        json.Add("weight", weight);
        if (useCustom)
        {
            json.Add("useCustom", true);
        }
        if (useCustom && colorWeights != null)
        {
            json.Add("colorWeights", new List<int>(colorWeights));
        }
        return json;
    }
}
