using System.Collections;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading scene's script: every scene change with a loading screen comes here
/// (GameManager.ChangeScene). Before a level it loads the level's seeds into its config, then it
/// loads the scene of GameManager.CurrSceneType, fills the loading bar and hides the loading
/// screen; the map hears OnLoadingFinished once the screen is gone. It keeps itself across the
/// load and removes itself at the end.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        SceneType sceneType = GameManager.Instance.CurrSceneType;
        if (sceneType == SceneType.LevelScene)
        {
            LoadLevelSeeds();
        }

        AsyncOperation async = SceneManager.LoadSceneAsync(sceneType.ToString());
        while (!async.isDone)
        {
            LoadingTips.Instance.SetProgress(async.progress);
            yield return null;
        }

        GameManager.Instance.OnLoadingSceneFinish();
        LoadingTips.Instance.SetProgressFinished(OnProgressFinished);
        LoadingTips.Instance.SetProgress(1f);
    }

    void LoadLevelSeeds()
    {
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            return;
        }
        int level = GameManager.Instance.currLevel;
        LevelConfig levelConfig = GameConfig.Instance.GetLevel(level);
        if (levelConfig == null || levelConfig.seeds != null)
        {
            return;
        }
        string seedsName = "seeds_" + level;
        MTJSONObject json = GameConfig.Instance.GetConfig(seedsName, true);
        if (json != null && json.dict.ContainsKey("seeds"))
        {
            levelConfig.SetSeeds(json.dict["seeds"].list);
        }
        else
        {
            MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + seedsName + "> is missing.");
        }
    }

    void OnProgressFinished()
    {
        LoadingTips.Instance.SetProgressFinished(null);
        LoadingTips.Instance.Hide(OnLoadingTipsHidden);
        Destroy(gameObject);
    }

    static void OnLoadingTipsHidden()
    {
        if (GameManager.Instance.isMapScene() && HopEnvController.Current != null)
        {
            HopEnvController.Current.OnLoadingFinished();
        }
    }
}
