// Stand-in for the cutscene and map-tutorial prefab files.
using UnityEngine;
using static GameScenes;

public static class CutsceneContent {
    public static void Declare() {
    }
}
