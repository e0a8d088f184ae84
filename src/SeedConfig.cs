/*
 * Holds one seed's board setup: its grids, item generators, level color weights, the fish target
 * finder, item generator manager, initial no-match rules and the collection randomizer collR. The
 * dictionary constructor parses all of these from JSON, and GetJsonData writes them back under the
 * same keys. The one exception is collR, which is written from its own JSON output.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class SeedConfig
{
    public int seedId;
    public List<GridConfig> grids;
    public List<GeneratorConfig> generators;

    public LevelGenerateWeightConfig levelGenerator;

    public FishTargetFinderConfig fishTargetFinder;

    public ItemGeneratorManagerConfig itemGeneratorManager;

    public InitUnmatchConfig initUnmatchConf;

    public CollectRandomConfig collR;

    /// <summary>
    /// Only grids is created here; generators and the other sections stay null until set.
    /// </summary>
    public SeedConfig()
    {
        grids = new List<GridConfig>();
    }

    /// <summary>
    /// "grids" is required and its absence makes the indexer throw. "id" and the remaining sections
    /// are optional and stay at their defaults when missing.
    /// </summary>
    public SeedConfig(Dictionary<string, MTJSONObject> json)
    {
        if (json.ContainsKey("id"))
        {
            seedId = json["id"].i;
        }
        
        collR = new CollectRandomConfig();
        
        // collR is fed the whole seed JSON first and then each grid's collections, so it has seen
        // every grid once the loop ends.
        collR.ParseJson(json);

        var gridDatas = json["grids"].list;
        grids = new List<GridConfig>(gridDatas.Count);
        for (var i = 0; i < gridDatas.Count; i++)
        {
            var g = new GridConfig(gridDatas[i].dict);
            grids.Add(g);
            
            collR.ParseConfig(g.collections);
        }

        // Parsed before the generators because each generator takes these color weights. If the
        // key is absent, they receive null.
        if (json.ContainsKey("levelGenerator"))
        {
            levelGenerator = new LevelGenerateWeightConfig(json["levelGenerator"].dict);
        }

        if (json.ContainsKey("generators"))
        {
            generators = new List<GeneratorConfig>();
            var generatorDatas = json["generators"].list;
            for (var i = 0; i < generatorDatas.Count; i++)
            {
                var g = new GeneratorConfig(generatorDatas[i].dict);
                g.SetLevelColorWeight(levelGenerator);
                generators.Add(g);
            }
        }

        if (json.ContainsKey("fishTargetFinder"))
        {
            fishTargetFinder = new FishTargetFinderConfig(json["fishTargetFinder"].dict);
        }
        
        if (json.ContainsKey("itemGeneratorManager"))
        {
            itemGeneratorManager = new ItemGeneratorManagerConfig(json["itemGeneratorManager"].dict);
        }

        if (json.ContainsKey("initUnmatch"))
        {
            initUnmatchConf = new InitUnmatchConfig(json["initUnmatch"]);
        }
    }

    /// <summary>
    /// Returns the first grid with a matching id, or null if there is none.
    /// </summary>
    public GridConfig GetGridConfig(int id)
    {
        for (var i = 0; i < grids.Count; i++)
        {
            var g = grids[i];
            if (g.id == id)
            {
                return g;
            }
        }

        return null;
    }

    public void AddGridConfig(GridConfig grid)
    {
        grids.Add(grid);
    }

    /// <summary>
    /// Grid ids as strings, in the order the grids are stored.
    /// </summary>
    public List<string> GetGridList()
    {
        var gridList = new List<string>();
        for (var i = 0; i < grids.Count; i++)
        {
            var g = grids[i];
            gridList.Add(g.id + "");
        }

        return gridList;
    }

    public MTJSONObject GetJsonData()
    {
        var json = MTJSONObject.CreateDict();
        json.Add("id", seedId);
        var gridJson = MTJSONObject.CreateList();
        json.Add("grids", gridJson);
        for (var i = 0; i < grids.Count; i++)
        {
            gridJson.Add(grids[i].GetJsonData());
        }
        
        var genJson = MTJSONObject.CreateList();
        // "generators" is always written, as an empty list when none were loaded, while the
        // sections below appear only when they are set.
        json.Add("generators", genJson);
        if (generators != null)
        {
            for (var i = 0; i < generators.Count; i++)
            {
                genJson.Add(generators[i].GetJsonData());
            }
        }

        if (levelGenerator != null)
        {
            json.Add("levelGenerator", levelGenerator.GetJsonData());
        }

        if (collR != null)
        {
            // The collR value is taken out of the "collR" key of its own JSON, so the output nests
            // it only once.
            json.Add("collR", collR.GetJsonData()["collR"]);
        }

        if (fishTargetFinder != null)
        {
            json.Add("fishTargetFinder", fishTargetFinder.GetJsonData());
        }

        if (itemGeneratorManager != null)
        {
            json.Add("itemGeneratorManager", itemGeneratorManager.GetJsonData());
        }

        if (initUnmatchConf != null)
        {
            json.Add("initUnmatch", initUnmatchConf.GetJsonData());
        }
        
        return json;
    }

}
