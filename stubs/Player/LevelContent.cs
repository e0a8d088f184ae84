// Stand-in for the level's scene and prefab files: LevelScene's content and the prefabs a level loads.
using QuabeRex;
using UnityEngine;
using static GameScenes;

public static class LevelContent {
    public static void Declare() {
    }

    public static void LevelScene() {
        MainCamera(typeof(CameraAdapter)).GetComponent<Camera>().orthographic = true;
        Root("UI", typeof(RectTransform), typeof(Canvas));
    }

    // HopPoolsManager's pool configs in LauncherScene.
    public static void Pools(GameObject manager) {
    }
}
