// Stand-in for the game's scene files: each scene of the build, in build-index order, with the root scripts it holds.
using LevelEditor;
using QuabeRex;
using UnityEngine;

public static class GameScenes {
    public static void Declare() {
        EngineLoop.DeclarePrefab("Effects/Path/Path", path => { });
        EngineLoop.DeclareScene("LauncherLoaderScene", () => Root("LauncherLoader", typeof(LauncherLoader)));
        EngineLoop.DeclareScene("LauncherScene", () => {
            MainCamera();
            Root("Launcher", typeof(Launcher));
            Root("HopPoolsManager", typeof(HopPoolsManager));
            Root("PopupPanelManager", typeof(PopupPanelManager));
            Root("UserInfo", typeof(UserInfo));
            Root("UIBoxOverlay", typeof(UIBoxOverlay));
            Root("PromptInfo", typeof(PromptInfo));
            Root("ConnectingServerCanvas", typeof(ConnectingServerCanvas));
            Root("Cheat", typeof(Cheat));
            Root("LoadingTips", typeof(LoadingTips));
            Root("Timmer", typeof(Timmer));
            Root("HopVideoAds", typeof(HopVideoAds));
        });
        EngineLoop.DeclareScene("MapScene", () => {
            Root("HopEnvController", typeof(HopEnvController));
            Root("CutsceneManager", typeof(CutsceneManager));
            Root("EventCutsceneTrigger", typeof(EventCutsceneTrigger));
        });
        EngineLoop.DeclareScene("LevelScene", () => {
            MainCamera(typeof(CameraAdapter)).GetComponent<Camera>().orthographic = true;
            Root("UI", typeof(RectTransform), typeof(Canvas));
        });
        EngineLoop.DeclareScene("LevelEditorScene", () => {
            MainCamera();
            Root("LevelEditor", typeof(LEAssets), typeof(LevelEditorController));
        });
        EngineLoop.DeclareScene("LoadingScene", () => {
            MainCamera();
            Root("LoadingScene", typeof(LoadingScene));
        });
    }

    private static GameObject Root(string name, params System.Type[] scripts) {
        return new GameObject(name, scripts);
    }

    private static GameObject MainCamera(params System.Type[] scripts) {
        GameObject camera = Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        foreach (System.Type script in scripts) {
            camera.AddComponent(script);
        }
        return camera;
    }
}
