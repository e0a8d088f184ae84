using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The achievements earned by finishing a task, read from the single-object "GooglePlay" table:
/// each entry is keyed by the achievement id and names its task in "taskId". Loaded on first use.
/// </summary>
public class AchievementConfig
{
    private const string FileName = "GooglePlay";

    private static AchievementConfig _instance;
    private readonly Dictionary<string, string> _taskIds = new Dictionary<string, string>();

    public static AchievementConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AchievementConfig();
                _instance.Init();
            }
            return _instance;
        }
    }

    private void Init()
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(FileName, true);
        if (config == null || config.dict == null)
        {
            MTDebug.LogError("AchievementConfig::Init: Config is null.");
            return;
        }
        if (config.dict.Count != 1)
        {
            MTDebug.LogError("AchievementConfig::Init: Config should has only one object.");
        }

        var enumerator = config.dict.GetEnumerator();
        enumerator.MoveNext();
        foreach (var item in enumerator.Current.Value.dict)
        {
            _taskIds[item.Key] = item.Value.GetString(KeyGooglePlayEnum.taskId.ToString());
        }
    }

    /// <summary>
    /// Reports every achievement whose task the current user has finished.
    /// </summary>
    public void TryGotAchievementIds()
    {
        UnitySocial social = Singleton<UnitySocial>.Instance;
        if (!social.Activeable)
        {
            return;
        }
        // UserModel asks while the current user is still being loaded, before GameManager holds it.
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user == null)
        {
            return;
        }
        foreach (var item in _taskIds)
        {
            if (user.GetTaskInfo(item.Value).Status == TaskStatus.Finish)
            {
                social.UnlockAchievement(item.Key);
            }
        }
    }
}
