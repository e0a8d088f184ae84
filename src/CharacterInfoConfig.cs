/*
 * Loads the CharacterInfo and FunFacts configs from GameConfig into two dictionaries: characters
 * keyed by character id and fun facts keyed by fun fact id. Current builds the single instance
 * lazily but leaves it empty, so Init must run before either dictionary is read.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Data;
using QuabeRex.Utils;

/// <summary>
/// The characters (CharacterInfo config) keyed by character id and their fun facts (FunFacts
/// config) keyed by fun fact id.
/// </summary>
public class CharacterInfoConfig
{
    private static CharacterInfoConfig _instance;
    public Dictionary<string, CharacterInfoItem> characterInfos = new Dictionary<string, CharacterInfoItem>();
    public Dictionary<string, FunFactItem> funfacts = new Dictionary<string, FunFactItem>();

    private CharacterInfoConfig()
    {
    }

    public static CharacterInfoConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharacterInfoConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clearing first lets Init run again without stale rows. Dictionary.Add throws on a repeated
    /// id, so each CharacterId and each FunFactID must be unique in its config.
    /// </summary>
    public void Init()
    {
        characterInfos.Clear();
        funfacts.Clear();

        foreach (MTJSONObject row in GetRows("CharacterInfo"))
        {
            CharacterInfoItem item = new CharacterInfoItem(row.GetString("CharacterId"));
            item.name = row.GetString("Name");
            item.fullName = row.GetString("FullName");
            item.relationship = row.GetString("Relationship");
            item.biography = row.GetString("Biography");
            item.screenIndex = row.GetInt("ScreenIndex");
            item.bundleTaskId = row.GetString("TaskID");
            characterInfos.Add(item.characterId, item);
        }

        foreach (MTJSONObject row in GetRows("FunFacts"))
        {
            FunFactItem item = new FunFactItem(row.GetString("FunFactID"));
            item.characterId = row.GetString("CharacterID");
            item.text = row.GetString("Text");
            item.bundleTaskId = row.GetString("TaskID");
            funfacts.Add(item.funFactId, item);
        }
    }

    /// <summary>
    /// Returns the rows held under the first entry the config's dictionary enumerates. A missing or
    /// empty config logs an error and yields no rows, so Init leaves that dictionary empty.
    /// </summary>
    private static IEnumerable<MTJSONObject> GetRows(string name)
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(name, true);
        if (config == null || config.count == 0)
        {
            MTDebug.LogError("[CharacterInfoConfig] Init Config is null. name = " + name);
            return new List<MTJSONObject>();
        }
        Dictionary<string, MTJSONObject>.Enumerator rootEnumerator = config.dict.GetEnumerator();
        rootEnumerator.MoveNext();
        return rootEnumerator.Current.Value.dict.Values;
    }
}
