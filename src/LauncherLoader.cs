/*
 * Waits one frame after Start, then begins loading the scene at build index 1 asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LauncherLoader : MonoBehaviour {
    private const int LAUNCHER_SCENE_INDEX = 1;

    private IEnumerator Start() {
        yield return null;
        SceneManager.LoadSceneAsync(LAUNCHER_SCENE_INDEX);
    }
}
