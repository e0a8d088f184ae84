// Stand-in for the game's scene files: each scene of the build, in build-index order, with the root scripts it holds.
using UnityEngine;

public static class GameScenes {
    public static void Declare() {
        EngineLoop.DeclareScene("LauncherLoaderScene", () => Root("LauncherLoader", typeof(LauncherLoader)));
        EngineLoop.DeclareScene("LauncherScene", () => { });
        EngineLoop.DeclareScene("MapScene", () => { });
        EngineLoop.DeclareScene("LevelScene", () => { });
        EngineLoop.DeclareScene("LevelEditorScene", () => { });
        EngineLoop.DeclareScene("LoadingScene", () => { });
    }

    private static GameObject Root(string name, params System.Type[] scripts) {
        return new GameObject(name, scripts);
    }
}
