using System.IO;
using LevelEditor;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneContent;

public class LevelEditorTests {
    [Fact]
    public void EditLevel_ChangedCellSavedAndReadBackAsLevelConfig() {
        GamePlayer.Run(EditLevel);
    }

    private static void EditLevel() {
        LevelEditorController editor = OpenLevelInEditor(1);
        PaintCell(editor, 2, 3, ElementColor.Purple);
        editor.OnButtonSaveClick();
        GamePlayer.RunFrames(2);

        CellConfig cell = ReadSavedLevel(1).seeds[0].grids[0].cells[2][3];
        Assert.Equal(ElementType.Jelly, cell.element.type);
        Assert.Equal(ElementColor.Purple, cell.element.color);
    }

    [Fact]
    public void ResetLevel_ConfirmedResetPutsServerCopyBack() {
        GamePlayer.Run(ResetLevel);
    }

    private static void ResetLevel() {
        LevelEditorController editor = OpenLevelInEditor(1);
        GameObject alert = new GameObject("LEAlertPanel");
        alert.AddComponent<LEAlertPanel>();
        LEAlertPanel.current.textMessage = Child(alert, "Message", typeof(Text)).GetComponent<Text>();
        LEAlertPanel.current.buttonCancel = Child(alert, "Cancel");
        PaintCell(editor, 2, 3, ElementColor.Purple);
        editor.OnButtonSaveClick();
        Assert.True(LevelEditorController.IsLevelDataChanged(LevelEditorController.db.ReadLevelMetaData(1)));

        bool? reset = null;
        editor.ResetLevel(1, done => reset = done);
        Assert.True(alert.activeSelf);
        LEAlertPanel.current.OnButtonOKClick();
        GamePlayer.RunFrames(2);

        Assert.True(reset);
        Assert.Equal(ElementColor.Blue, ReadSavedLevel(1).seeds[0].grids[0].cells[2][3].element.color);
        Assert.False(LevelEditorController.IsLevelDataChanged(LevelEditorController.db.ReadLevelMetaData(1)));
        Assert.Equal(ElementColor.Blue, (ElementColor)editor.grid.GetCell(2, 3).model.data["element"].GetInt("color"));
    }

    [Fact]
    public void TestPlay_LevelSceneGetsEditedBoardUnsaved_LeavingReturnsToEditor() {
        GamePlayer.Run(TestPlay);
    }

    private static void TestPlay() {
        LevelEditorController editor = OpenLevelInEditor(1);
        PaintCell(editor, 2, 3, ElementColor.Purple);
        editor.OnButtonTestClick();
        Assert.Equal(ElementColor.Purple, LevelEditorController.testLevelConf.seeds[0].grids[0].cells[2][3].element.color);
        Assert.True(GamePlayer.RunUntil(() => SceneManager.GetSceneByName("LevelScene").isLoaded && !GameManager.Instance.HasLoadingScene(), 20));
        Assert.Equal(1, GameManager.Instance.currLevel);

        GameManager.Instance.GotoMapScene();
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current != null && SceneManager.GetSceneByName("LevelEditorScene").isLoaded, 20));
        GamePlayer.RunFrames(2);
        Assert.Null(LevelEditorController.testLevelConf);
        Assert.Equal(ElementColor.Purple, (ElementColor)LevelEditorController.current.grid.GetCell(2, 3).model.data["element"].GetInt("color"));
        Assert.Equal(ElementColor.Blue, ReadSavedLevel(1).seeds[0].grids[0].cells[2][3].element.color);
    }

    // From the map, as the cheat panel's button does once cheats are granted.
    private static LevelEditorController OpenLevelInEditor(int level) {
        LaunchToMap();
        GameManager.Instance.GotoLevelEditorScene(level);
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current != null && LevelEditorController.model != null, 20));
        GamePlayer.RunFrames(2);
        Assert.Equal(level, LevelEditorController.model.id);
        return LevelEditorController.current;
    }

    // A click on the cell with a piece of the colour as the brush.
    private static void PaintCell(LevelEditorController editor, int row, int col, ElementColor color) {
        LEElement brush = (LEElement)LECellView.CreateProperty(typeof(LEElement));
        brush.SetData(ElementType.Jelly, 0, color);
        editor.SetBrush(brush);
        editor.OnCellClick(editor.grid.GetCell(row, col).gameObject);
    }

    private static LevelConfig ReadSavedLevel(int level) {
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "LevelEditor", "levels", level + ".json"));
        return new LevelConfig(MTJSON.Deserialize(saved, true).dict);
    }

    // Starts the game as the Player does and waits until the map is shown.
    internal static void LaunchToMap() {
        GamePlayer.Start();
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched && GameManager.Instance.IsActiveMapScene() && !SceneManager.GetSceneByName("LauncherScene").isLoaded));
        GamePlayer.RunFrames(5);
    }
}
