// Stand-in for the map's scene and prefab files: MapScene's panels, the home's content and the prefabs the map loads.
using UnityEngine;
using static GameScenes;

public static class MapContent {
    public static void Declare() {
    }

    public static void MapScene() {
    }

    // The cheat panel's content in LauncherScene.
    public static void Cheat(GameObject cheat) {
    }
}
