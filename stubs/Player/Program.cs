// Stand-in for the Unity player: loads build index 0 and runs frames until Application.Quit, or for the number of frames given.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {
    public static int Main(string[] args) {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 0;
        GameScenes.Declare();
        SceneManager.LoadScene(0);
        EngineLoop.Run(frames);
        return 0;
    }
}
