/*
 * Reads the seed's item generator data into lists of Item and Generator objects and writes it back
 * with GetJsonData. Reading fills a field only when its key is present, so a missing section keeps
 * its default: empty lists and a zero multi drop. Writing leaves out values that are still unset
 * (-1 caps and reduction, colour None, subType 0) and writes multiDrop only when its count is
 * above 1.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The seed's "itemGeneratorManager": "elements" are the pieces every generator drops, each with
/// "type", "color", "subType", "weight" and the optional caps "maxOnBoard", "maxPerRound" and
/// "maxTotal", the weight factor "reduction" applied once its target is met, and "countAs" (a
/// piece whose caps it shares); "generators" give single generators ("id") their own pieces, in
/// "mode" 0 (only these) or 1 (these before the common ones); "multiDrop" has the "count" and
/// "chance" (percent) of repeated drops.
/// </summary>
public class ItemGeneratorManagerConfig
{
    public class Item
    {
        public ElementType type;
        public ElementColor color;
        public int subType;
        public int weight;
        /// <summary>
        /// -1 means the cap is unset; GetJsonData writes a cap only when it is 0 or more, so a cap
        /// of 0 is written.
        /// </summary>
        public int maxOnBoard = -1;
        public int maxPerRound = -1;
        public int maxTotal = -1;
        /// <summary>
        /// Same rule as the caps: reduction is written only when 0 or more, so 0.5 is kept and -1
        /// is dropped.
        /// </summary>
        public float reduction = -1f;
        /// <summary>
        /// Null unless the data has "countAs"; it is read with this same constructor, so it may
        /// hold its own countAs in turn.
        /// </summary>
        public Item countAs;

        public Item(MTJSONObject json)
        {
            type = (ElementType)json.GetInt("type");
            color = (ElementColor)json.GetInt("color");
            subType = json.GetInt("subType");
            weight = json.GetInt("weight");
            maxOnBoard = json.GetInt("maxOnBoard", -1);
            maxPerRound = json.GetInt("maxPerRound", -1);
            maxTotal = json.GetInt("maxTotal", -1);
            reduction = json.GetFloat("reduction", -1f);
            if (json["countAs"] != null)
            {
                countAs = new Item(json["countAs"]);
            }
        }

        /// <summary>
        /// Type and weight are always written, each other field only when it differs from its unset
        /// value, e.g. an item with colour None, subType 0 and every cap -1 writes just type and
        /// weight.
        /// </summary>
        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            json.Add("type", (int)type);
            if (color != ElementColor.None)
            {
                json.Add("color", (int)color);
            }
            if (subType != 0)
            {
                json.Add("subType", subType);
            }
            json.Add("weight", weight);
            if (maxOnBoard >= 0)
            {
                json.Add("maxOnBoard", maxOnBoard);
            }
            if (maxPerRound >= 0)
            {
                json.Add("maxPerRound", maxPerRound);
            }
            if (maxTotal >= 0)
            {
                json.Add("maxTotal", maxTotal);
            }
            if (reduction >= 0f)
            {
                json.Add("reduction", reduction);
            }
            if (countAs != null)
            {
                json.Add("countAs", countAs.GetJsonData());
            }
            return json;
        }
    }

    public class Generator
    {
        public int id;
        public int mode;
        public List<Item> items = new List<Item>();
    }

    public List<Item> items = new List<Item>();

    public List<Generator> generators = new List<Generator>();

    public int multiDropCount;

    public int multiDropChance;

    /// <summary>
    /// Each section is optional; a missing one leaves items and generators empty and multiDropCount
    /// and multiDropChance at 0.
    /// </summary>
    public ItemGeneratorManagerConfig(Dictionary<string, MTJSONObject> json)
    {
        if (json.ContainsKey("elements"))
        {
            items = ReadItems(json["elements"]);
        }
        if (json.ContainsKey("generators"))
        {
            List<MTJSONObject> list = json["generators"].list;
            for (int i = 0; i < list.Count; i++)
            {
                Generator generator = new Generator();
                generator.id = list[i].GetInt("id");
                generator.mode = list[i].GetInt("mode");
                // A generator without "elements" keeps its empty list.
                if (list[i]["elements"] != null)
                {
                    generator.items = ReadItems(list[i]["elements"]);
                }
                generators.Add(generator);
            }
        }
        if (json.ContainsKey("multiDrop"))
        {
            multiDropCount = json["multiDrop"].GetInt("count");
            multiDropChance = json["multiDrop"].GetInt("chance");
        }
    }

    /// <summary>
    /// Expects a JSON list; each entry becomes one Item, in the same order.
    /// </summary>
    private static List<Item> ReadItems(MTJSONObject json)
    {
        List<Item> result = new List<Item>();
        for (int i = 0; i < json.list.Count; i++)
        {
            result.Add(new Item(json.list[i]));
        }
        return result;
    }

    private static MTJSONObject WriteItems(List<Item> list)
    {
        MTJSONObject json = MTJSONObject.CreateList();
        for (int i = 0; i < list.Count; i++)
        {
            json.Add(list[i].GetJsonData());
        }
        return json;
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("elements", WriteItems(items));
        MTJSONObject gens = MTJSONObject.CreateList();
        for (int i = 0; i < generators.Count; i++)
        {
            MTJSONObject gen = MTJSONObject.CreateDict();
            gen.Add("id", generators[i].id);
            gen.Add("mode", generators[i].mode);
            gen.Add("elements", WriteItems(generators[i].items));
            gens.Add(gen);
        }
        json.Add("generators", gens);
        // Counts of 0 or 1 mean no repeated drops, so the section is left out: a config read with
        // count 1 and chance 50 writes no multiDrop and reads back as 0 and 0.
        if (multiDropCount > 1)
        {
            MTJSONObject multiDrop = MTJSONObject.CreateDict();
            multiDrop.Add("count", multiDropCount);
            multiDrop.Add("chance", multiDropChance);
            json.Add("multiDrop", multiDrop);
        }
        return json;
    }
}
