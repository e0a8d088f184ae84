using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The launcher scene's script. It runs the LauncherLoadingStep steps in order: installs the
/// asset updates the server offers, launches GameManager and waits until it has launched,
/// loads the map scene under the launcher scene (HopEnvController keeps the map hidden there),
/// then hands over to the map, which unloads the launcher scene.
/// </summary>
public class Launcher : MonoBehaviour
{
    public static bool active;

    private GameManager _gameManager;

    void Awake()
    {
        active = true;
    }

    void OnDestroy()
    {
        active = false;
    }

    IEnumerator Start()
    {
        foreach (LauncherLoadingStep step in Enum.GetValues(typeof(LauncherLoadingStep)))
        {
            yield return StartCoroutine(RunStep(step));
        }
    }

    IEnumerator RunStep(LauncherLoadingStep step)
    {
        switch (step)
        {
            case LauncherLoadingStep.DownloadResouce:
                yield return StartCoroutine(DownloadResouce());
                break;
            case LauncherLoadingStep.GameManagerLaunch:
                _gameManager = GameManager.Instance;
                _gameManager.Launch();
                yield return new WaitUntil(() => _gameManager.isLaunched);
                break;
            case LauncherLoadingStep.LoadMapScene:
                yield return SceneManager.LoadSceneAsync(SceneType.MapScene.ToString(), LoadSceneMode.Additive);
                break;
            case LauncherLoadingStep.PlayAnimation:
                UIManager.Instance.gameLaunchComplete = true;
                _gameManager.GotoMapScene();
                break;
        }
    }

    /// <summary>
    /// Asset hot update: an update the server offers is downloaded and installed before
    /// AssetBundleManager.Init reads the asset lists; without the server the start goes on with
    /// the assets it has.
    /// </summary>
    IEnumerator DownloadResouce()
    {
        AssetBundleManager abManager = AssetBundleManager.Instance;
        abManager.serverAssetsUrl = GameConfig.ServerAssetsUrl;

        bool done = false;
        int retCode = 0;
        abManager.CheckUpdates((int code, int totalDlSize) => {
            retCode = code;
            done = true;
        });
        yield return new WaitUntil(() => done);
        if (retCode != 0)
        {
            yield break;
        }

        done = false;
        abManager.DownloadUpdates(null, (int code, int totalCount, int totalSize) => {
            retCode = code;
            done = true;
        });
        yield return new WaitUntil(() => done);
        if (retCode == 0)
        {
            abManager.InstallUpdates(null);
        }
    }
}
