/*
 * Sets how many objects each pool really prepares after the base configuration runs. In a level it
 * scans the first grid of the current seed, counts the cells and collections that need each
 * PoolGroup, and gives every config in a group with a nonzero count its configured amount. On the
 * map every config gets its configured amount, and other places keep whatever the base set.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// 按当前场景和关卡内容动态配置对象池数量
/// </summary>
public class HopPoolsManager : GameObjectPoolManager
{
    protected override void DynamicConfigPool()
    {
        base.DynamicConfigPool();

        switch (_curPlace)
        {
            case PoolPlace.Level:
                DynamicConfigLevelPool();
                break;
            case PoolPlace.Map:
                PoolObjConfig[] configs = GetConfig(_curPlace);
                foreach (PoolObjConfig config in configs)
                {
                    // Every map config gets its full configured count, whatever the content.
                    config.countReal = config.countConfig;
                }
                break;
        }
    }

    /// <summary>
    /// 只为当前关卡用到的元素分组开启对象池
    /// </summary>
    private void DynamicConfigLevelPool()
    {
        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> groupedPool = GroupedPool();
        // Starting every PoolGroup at zero lets the later loop index groupCounts for any group
        // without missing a key.
        Dictionary<PoolGroup, int> groupCounts = new Dictionary<PoolGroup, int>();
        foreach (PoolGroup group in Enum.GetValues(typeof(PoolGroup)))
        {
            groupCounts.Add(group, 0);
        }

        // Default is always counted, so its configs are always enabled.
        groupCounts[PoolGroup.Default]++;

        GridConfig grid = GetCurGridConfig();
        // cells is indexed as rows of CellConfig, and a position can be null.
        List<List<CellConfig>> cells = grid.cells;
        for (int i = 0; i < cells.Count; i++)
        {
            for (int j = 0; j < cells[i].Count; j++)
            {
                CellConfig cell = cells[i][j];
                if (cell == null)
                {
                    // Empty positions add nothing to any group.
                    continue;
                }

                // An ice-layer addition counts toward Ice regardless of what element sits on the
                // cell.
                if (cell.addition != null && cell.addition.type == AdditionType.IceLayer)
                {
                    groupCounts[PoolGroup.Ice]++;
                }

                if (cell.element != null)
                {
                    switch (cell.element.type)
                    {
                        case ElementType.Waffle:
                            groupCounts[PoolGroup.Book]++;
                            break;
                        case ElementType.MiceBox:
                            groupCounts[PoolGroup.MiceBox]++;
                            break;
                        case ElementType.CupCake:
                            groupCounts[PoolGroup.Cake]++;
                            break;
                        case ElementType.AntiqueBox:
                            groupCounts[PoolGroup.AntiqueBox]++;
                            break;
                        case ElementType.Stone:
                            groupCounts[PoolGroup.Stone]++;
                            break;
                        case ElementType.ColorCopier:
                            groupCounts[PoolGroup.ColorCopier]++;
                            break;
                        case ElementType.CottonCandy:
                            groupCounts[PoolGroup.CottonCandy]++;
                            break;
                        case ElementType.Jelly:
                            // Jelly counts only when its color is MagicMirror; other jelly colors
                            // need no extra pool.
                            if (cell.element.color == ElementColor.MagicMirror)
                            {
                                groupCounts[PoolGroup.MagicMirror]++;
                            }
                            break;
                        case ElementType.FireWork:
                            groupCounts[PoolGroup.FireWork]++;
                            break;
                    }
                }

                if (cell.obstacle != null && cell.obstacle.type == ObstacleType.Pretzel)
                {
                    groupCounts[PoolGroup.Pretzel]++;
                }
            }
        }

        for (int i = 0; i < grid.collections.Count; i++)
        {
            // Goal collections of type ToyUnicorn also need the Invelop group.
            if (grid.collections[i].type == CollectionType.ToyUnicorn)
            {
                groupCounts[PoolGroup.Invelop]++;
            }
        }

        foreach (KeyValuePair<PoolGroup, int> pair in groupCounts)
        {
            // GroupedPool must return an entry for every PoolGroup, since the indexer throws for a
            // missing key.
            LinkedList<PoolObjConfig> configs = groupedPool[pair.Key];
            foreach (PoolObjConfig config in configs)
            {
                // Groups with a zero count keep the countReal the base configuration gave them.
                if (pair.Value > 0)
                {
                    config.countReal = config.countConfig;
                }
            }
        }
    }

    /// <summary>
    /// 取得当前关卡的第一个grid配置
    /// </summary>
    private GridConfig GetCurGridConfig()
    {
        GridConfig grid = null;
        LevelConfig levelConfig = null;
        int seedIndex = 0;

        // A level set up in the level editor takes precedence over the game's current level, along
        // with its chosen seed.
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            levelConfig = LevelEditor.LevelEditorController.testLevelConf;
            seedIndex = LevelEditor.LevelEditorController.testLevelSeed;
        }
        else
        {
            int level = QuabeRex.Singleton<GameManager>.Instance.currLevel;
            levelConfig = QuabeRex.Singleton<GameConfig>.Instance.GetLevel(level);

            // Seeds are loaded lazily from the "seeds_" config plus the level number the first
            // time that level is used; if that config has no seeds, the error is logged and the
            // lookup goes on.
            if (levelConfig.seeds == null)
            {
                string seedsName = "seeds_" + level;
                Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(seedsName, true).dict;
                if (dict != null && dict.ContainsKey("seeds"))
                {
                    List<MTJSONObject> seeds = dict["seeds"].list;
                    levelConfig.SetSeeds(seeds);
                }
                else
                {
                    MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + seedsName + "> is missing.");
                }
            }

            seedIndex = 0;
        }

        // Always takes the first grid of the chosen seed, so only that grid decides which pools
        // are enabled.
        grid = levelConfig.seeds[seedIndex].grids[0];
        return grid;
    }
}
