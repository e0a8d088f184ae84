using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as stubs/Player does, in a fresh persistent-data folder.
public static class GamePlayer {
    public static void Start() {
        string dataPath = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        EngineLoop.Reset();
        GameScenes.Declare();
        SceneManager.LoadScene(0);
    }

    public static void RunFrames(int count) {
        for (int i = 0; i < count; i++) {
            EngineLoop.RunFrame();
        }
    }
}
