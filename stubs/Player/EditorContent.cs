// Stand-in for the level editor's scene file: LevelEditorScene's panels and palette.
using LevelEditor;
using UnityEngine;
using static GameScenes;

public static class EditorContent {
    public static void LevelEditorScene() {
        MainCamera();
        Root("LevelEditor", typeof(LEAssets), typeof(LevelEditorController));
    }
}
