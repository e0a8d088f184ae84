using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A level of the "levels" config: "id", "moves", "targets" (TargetModel data), "starScores" (the
/// scores of the three stars), "isShowDirection", "keepBombsToNextBoard", "propsInLv" and
/// "startProps" (PropsType and StartPropType numbers) and "diffConf" (the seed schedule
/// DiffController reads). The boards are in the seeds, loaded apart from the config entry
/// "seeds_&lt;id&gt;" through SetSeeds, or given with the level as "seeds".
/// </summary>
public class LevelConfig
{
    public int id;

    public int moves;

    public List<TargetModel> targets;

    public List<int> starScores;

    public bool isShowDirection;

    public bool keepBombsToNextBoard;

    public List<PropsType> _propInLvList;

    public List<StartPropType> startPropList;

    public string DiffConf;

    public List<SeedConfig> seeds;

    public LevelConfig(Dictionary<string, MTJSONObject> json)
    {
        id = json["id"].i;
        moves = json.ContainsKey("moves") ? json["moves"].i : 0;
        targets = new List<TargetModel>();
        if (json.ContainsKey("targets"))
        {
            List<MTJSONObject> list = json["targets"].list;
            for (int i = 0; i < list.Count; i++)
            {
                targets.Add(new TargetModel(list[i]));
            }
        }
        starScores = new List<int>();
        if (json.ContainsKey("starScores"))
        {
            List<MTJSONObject> list = json["starScores"].list;
            for (int i = 0; i < list.Count; i++)
            {
                starScores.Add(list[i].i);
            }
        }
        isShowDirection = json.ContainsKey("isShowDirection") && json["isShowDirection"].b;
        keepBombsToNextBoard = json.ContainsKey("keepBombsToNextBoard") && json["keepBombsToNextBoard"].b;
        _propInLvList = new List<PropsType>();
        if (json.ContainsKey("propsInLv"))
        {
            List<MTJSONObject> list = json["propsInLv"].list;
            for (int i = 0; i < list.Count; i++)
            {
                _propInLvList.Add((PropsType)list[i].i);
            }
        }
        startPropList = new List<StartPropType>();
        if (json.ContainsKey("startProps"))
        {
            List<MTJSONObject> list = json["startProps"].list;
            for (int i = 0; i < list.Count; i++)
            {
                startPropList.Add((StartPropType)list[i].i);
            }
        }
        DiffConf = json.ContainsKey("diffConf") ? json["diffConf"].s : null;
        if (json.ContainsKey("seeds"))
        {
            SetSeeds(json["seeds"].list);
        }
    }

    public void SetSeeds(List<MTJSONObject> seedJsons)
    {
        seeds = new List<SeedConfig>(seedJsons.Count);
        for (int i = 0; i < seedJsons.Count; i++)
        {
            seeds.Add(new SeedConfig(seedJsons[i].dict));
        }
    }
}
