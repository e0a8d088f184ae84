using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A generator of a seed, found by the "id" that cells name as their generatorId. "loopRound" and
/// "loopStart" limit it to every loopRound-th step from loopStart (0: every step); "isGift" marks
/// the generator of gift pieces; "elements" are the pieces it drops.
/// </summary>
public class GeneratorConfig
{
    public int generatorId;

    public int loopRound;

    public int loopStart;

    public bool isGift;

    public GeneratorElementConfig[] elements;

    public GeneratorConfig(Dictionary<string, MTJSONObject> json)
    {
        generatorId = json["id"].i;
        if (json.ContainsKey("loopRound"))
        {
            loopRound = json["loopRound"].i;
        }
        if (json.ContainsKey("loopStart"))
        {
            loopStart = json["loopStart"].i;
        }
        if (json.ContainsKey("isGift"))
        {
            isGift = json["isGift"].b;
        }
        if (json.ContainsKey("elements"))
        {
            List<MTJSONObject> list = json["elements"].list;
            elements = new GeneratorElementConfig[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                elements[i] = new GeneratorElementConfig(list[i]);
            }
        }
    }

    /// <summary>
    /// Gives every element that does not use its own colours a copy of the level's colour weights;
    /// without a level generator the elements keep what they have.
    /// </summary>
    public void SetLevelColorWeight(LevelGenerateWeightConfig levelGenerator)
    {
        if (levelGenerator == null || elements == null)
        {
            return;
        }
        for (int i = 0; i < elements.Length; i++)
        {
            if (!elements[i].useCustom)
            {
                elements[i].colorWeights = (int[])levelGenerator.colorWeights.Clone();
            }
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("id", generatorId);
        if (loopRound != 0)
        {
            json.Add("loopRound", loopRound);
            json.Add("loopStart", loopStart);
        }
        if (isGift)
        {
            json.Add("isGift", true);
        }
        MTJSONObject list = MTJSONObject.CreateList();
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                list.Add(elements[i].GetJsonData());
            }
        }
        json.Add("elements", list);
        return json;
    }
}
