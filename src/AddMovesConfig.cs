using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The offers of the out-of-moves box, from the AddMoves config: one row per failure count ("Id"),
/// with its "Cost", "AddMove" and "AddBooster" (award codes "type-subType-num", e.g.
/// "StartProp-Stripe-1").
/// </summary>
public class AddMovesConfig
{
    private const string FILE_NAME = "AddMoves";

    private static AddMovesConfig _instance;

    private List<AddMovesData> _items = new List<AddMovesData>();

    public static AddMovesConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AddMovesConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        _items.Clear();
        MTJSONObject config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(FILE_NAME, true);
        if (config == null || config.count == 0)
        {
            MTDebug.LogError("AddMovesConfig::Init: Config is null.");
            return;
        }
        var enumerator = config.dict.GetEnumerator();
        enumerator.MoveNext();
        foreach (MTJSONObject row in enumerator.Current.Value.dict.Values)
        {
            AddMovesData data = new AddMovesData();
            data.Id = row.GetInt(KeyAddMovesEnum.Id.ToString());
            data.Cost = row.GetInt(KeyAddMovesEnum.Cost.ToString());
            data.AddMove = row.GetInt(KeyAddMovesEnum.AddMove.ToString());
            MTJSONObject boosters = row[KeyAddMovesEnum.AddBooster.ToString()];
            int count = boosters == null ? 0 : boosters.count;
            data.AddBoosters = new SystemAwardItem[count];
            for (int i = 0; i < count; i++)
            {
                data.AddBoosters[i] = new SystemAwardItem(boosters[i].s, TrackGotSource.AddMoves);
            }
            _items.Add(data);
        }
        _items.Sort((a, b) => a.Id.CompareTo(b.Id));
    }

    /// <summary>
    /// The row for the failure count; past the last row the last one goes on applying.
    /// </summary>
    public AddMovesData GetAddMovesData(int failedTimes)
    {
        AddMovesData result = _items.Count > 0 ? _items[0] : null;
        for (int i = 0; i < _items.Count && _items[i].Id <= failedTimes; i++)
        {
            result = _items[i];
        }
        return result;
    }
}
