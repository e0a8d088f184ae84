// Stand-in for the Unity player: loads build index 0 and runs frames at the engine's frame rate until Application.Quit, or for the number of frames given and then quits as Application.Quit does; its user's input comes a line a frame from standard input (PlayerInput).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {
    public static int Main(string[] args) {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 0;
        PlayerInput input = new PlayerInput(Console.In);
        GameScenes.Declare();
        SceneManager.LoadScene(0);
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 1; !EngineLoop.QuitRequested && (frames <= 0 || frame <= frames); frame++) {
            input.BeforeFrame();
            EngineLoop.RunFrame();
            int ahead = (int)(frame * 1000 / 30 - clock.ElapsedMilliseconds);
            if (ahead > 0) {
                Thread.Sleep(ahead);
            }
        }
        Application.Quit();
        return 0;
    }
}
