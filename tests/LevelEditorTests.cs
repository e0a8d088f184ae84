/*
 * Drives the level editor through taps on its UI to check how levels are chosen, painted, saved,
 * reset, created, tagged and test-played. Each [Fact] passes a private scenario to GamePlayer.Run,
 * and each scenario starts with OpenEditor, which launches the game and waits until the editor
 * controller and its model both exist. Buttons are reached by their path under /EditorUI and board
 * cells through the editor's grid. Results are read in two places: CellColor reads the live grid
 * on screen and SavedCell reads the level's JSON file on disk, so an edit that is only shown can
 * be told apart from one that was written.
 */
using System.IO;
using LevelEditor;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelEditorTests {
    [Fact]
    public void EditLevel_ChosenFromListPaintedThroughPaletteSavedAndReadBack() {
        GamePlayer.Run(EditLevel);
    }

    private static void EditLevel() {
        LevelEditorController editor = OpenEditor(1);
        Tap("Toolbar/Levels");
        Tap("LevelListPanel/PullAll");
        Assert.True(LEAlertPanel.current.gameObject.activeSelf);
        Tap("AlertPanel/OK");
        // The pull finishes over later frames rather than during the OK tap, so the id list is
        // read only after eight frames have run.
        GamePlayer.RunFrames(8);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 100001 }, LevelEditorController.db.GetAllLevelIds());
        Tap("LevelListPanel/LevelScroller/LevelItems/Level_2");
        Tap("LevelListPanel/Edit");
        Assert.Equal(2, LevelEditorController.model.id);
        // After the pull, level 2 holds green at row 2, column 3. This is the baseline that the
        // purple paint below replaces.
        Assert.Equal(ElementColor.Green, CellColor(editor, 2, 3));

        // Picking a palette entry and then tapping a cell paints that cell. The property view's
        // first entry then reads "Element", which shows the cell was also selected.
        Tap("Palette/Jelly_Purple");
        TapCell(editor, 2, 3);
        Assert.Equal("Element", PropertyViewManager.Current.content.GetChild(0).GetComponentInChildren<Text>().text);
        Tap("Toolbar/Save");
        // Two frames let Save write the file before SavedCell reads it back.
        GamePlayer.RunFrames(2);
        Assert.Equal(ElementColor.Purple, SavedCell(2, 3).element.color);

        // Switching to level 1 and then back to level 2 shows that the edit is kept per level.
        // Level 1 still has blue at (2,3), and level 2 is reloaded with the saved purple.
        Tap("Toolbar/Levels");
        Tap("LevelListPanel/LevelScroller/LevelItems/Level_1");
        Tap("LevelListPanel/Edit");
        Assert.Equal(ElementColor.Blue, CellColor(editor, 2, 3));
        Tap("Toolbar/Levels");
        Tap("LevelListPanel/LevelScroller/LevelItems/Level_2");
        Tap("LevelListPanel/Edit");
        Assert.Equal(ElementColor.Purple, CellColor(editor, 2, 3));
    }

    [Fact]
    public void LevelList_TagsAddedToChosenLevelFilterTheList_TagDeleted() {
        GamePlayer.Run(TagLevels);
    }

    private static void TagLevels() {
        OpenEditor(1);
        Tap("Toolbar/Levels");
        Tap("LevelListPanel/PullAll");
        Tap("AlertPanel/OK");
        GamePlayer.RunFrames(8);
        Tap("LevelListPanel/LevelScroller/LevelItems/Level_2");
        InputField newTag = LELevelListPanel.current.tagItems.Find("InputNewTag").GetComponent<InputField>();
        // The text is set between activating and deactivating the field, and the assert right
        // after checks that ending the edit is what stores it. The metadata keeps the comma-joined
        // "draft,boss" exactly as typed.
        newTag.ActivateInputField();
        newTag.text = "draft,boss";
        newTag.DeactivateInputField();
        Assert.Equal("draft,boss", LevelEditorController.db.ReadLevelMetaData(2)["currUserTags"].s);

        // Filtering by "draft" puts Level_2 first and hides the next item, so only the tagged
        // level stays visible.
        LELevelListPanel.current.inputTag.text = "draft";
        Tap("LevelListPanel/Go");
        RectTransform items = LELevelListPanel.current.levelItems;
        Assert.Equal("Level_2", items.GetChild(0).name);
        Assert.False(items.GetChild(1).gameObject.activeSelf);

        // Tag_1 is the second tag, "boss". Deleting it leaves "draft" alone in the metadata.
        Tap("LevelListPanel/TagScroller/TagItems/Tag_1/Delete");
        Assert.Equal("draft", LevelEditorController.db.ReadLevelMetaData(2)["currUserTags"].s);
        Assert.False(LELevelListPanel.current.tagItems.Find("TagItem").gameObject.activeSelf);
    }

    [Fact]
    public void ResetLevel_CancelKeepsEdit_ConfirmPutsStoredCopyBack() {
        GamePlayer.Run(ResetLevel);
    }

    private static void ResetLevel() {
        LevelEditorController editor = OpenEditor(1);
        Tap("Palette/Jelly_Purple");
        TapCell(editor, 2, 3);
        Tap("Toolbar/Save");
        // Saving makes IsLevelDataChanged true for level 1, which is the state that Reset undoes.
        Assert.True(LevelEditorController.IsLevelDataChanged(LevelEditorController.db.ReadLevelMetaData(1)));

        Tap("Toolbar/Levels");
        Tap("LevelListPanel/Reset");
        Assert.Equal("Do you really want to reset level 1 to the server's copy?", LEAlertPanel.current.textMessage.text);
        // Cancelling closes the alert and leaves the purple edit in the saved file.
        Tap("AlertPanel/Cancel");
        Assert.False(LEAlertPanel.current.gameObject.activeSelf);
        Assert.Equal(ElementColor.Purple, SavedCell(2, 3).element.color);

        // Confirming puts everything back. Two frames later the file is blue again, the changed
        // flag is cleared and the open grid shows blue, so Reset covers disk, metadata and the
        // live board.
        Tap("LevelListPanel/Reset");
        Tap("AlertPanel/OK");
        GamePlayer.RunFrames(2);
        Assert.Equal(ElementColor.Blue, SavedCell(2, 3).element.color);
        Assert.False(LevelEditorController.IsLevelDataChanged(LevelEditorController.db.ReadLevelMetaData(1)));
        Assert.Equal(ElementColor.Blue, CellColor(editor, 2, 3));
    }

    [Fact]
    public void NewLevel_TakenIdRefused_FreeIdAddsEmptyLevelToList() {
        GamePlayer.Run(NewLevel);
    }

    private static void NewLevel() {
        OpenEditor(1);
        Tap("LevelListPanel/New");
        InputField input = LECommonInputPanel.current.inputValue;
        // With only level 1 stored, the input is prefilled with "2".
        Assert.Equal("2", input.text);
        // A taken id brings an alert and adds nothing, so the id list stays {1}.
        input.text = "1";
        Tap("CommonInputPanel/Content/OK");
        Assert.Equal("Level 1 already exists.", LEAlertPanel.current.textMessage.text);
        Tap("AlertPanel/OK");
        Assert.Equal(new[] { 1 }, LevelEditorController.db.GetAllLevelIds());

        // Accepting the prefilled id adds level 2 to db and a Level_2 item to the list.
        Tap("LevelListPanel/New");
        Tap("CommonInputPanel/Content/OK");
        Assert.Equal(new[] { 1, 2 }, LevelEditorController.db.GetAllLevelIds());
        Assert.NotNull(GameObject.Find("/EditorUI/LevelListPanel/LevelScroller/LevelItems/Level_2"));
    }

    [Fact]
    public void TestPlay_LevelSceneGetsEditedBoardUnsaved_LeavingReturnsToEditor() {
        GamePlayer.Run(TestPlay);
    }

    // A player at level 5, from which the game lets a level be quit, quits the played level by the Back key's quit box.
    private static void TestPlay() {
        LevelEditorController editor = OpenEditor(1);
        GameManager.Instance.User.LevelStatus.Reset(5);
        Tap("Palette/Jelly_Purple");
        TapCell(editor, 2, 3);
        Tap("Toolbar/Test");
        // Escape is pressed only once quitting is allowed and backBlockTime has run down.
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.CheckQuitLevel() && UIManager.Instance.backBlockTime <= 0, 20));
        // The level scene plays level 1 with the purple cell, even though that paint was never
        // saved.
        Assert.Equal(1, GameManager.Instance.currLevel);
        Assert.Equal(ElementColor.Purple, LevelController.Current.level.currentGrid.GetCellAt(2, 3).element.color);

        Input.PressKey(KeyCode.Escape);
        GamePlayer.RunFrames(1);
        Input.ReleaseKey(KeyCode.Escape);
        GamePlayer.Tap(GamePlayer.Shown<LevelQuit>(), "Quit");
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current != null && SceneManager.GetSceneByName("LevelEditorScene").isLoaded, 20));
        GamePlayer.RunFrames(2);
        // Back in the editor, testLevelConf is cleared. The grid still shows purple while the file
        // stays blue, so the unsaved edit outlives the test play in the editor only.
        Assert.Null(LevelEditorController.testLevelConf);
        Assert.Equal(ElementColor.Purple, CellColor(LevelEditorController.current, 2, 3));
        Assert.Equal(ElementColor.Blue, SavedCell(2, 3).element.color);
    }

    [Fact]
    public void Back_UnsavedPaintLeavesLevelWhole_ReopenedFromMapAndSaved() {
        GamePlayer.Run(BackAndReopen);
    }

    // The cheat panel's button on the map reopens the level that was open.
    private static void BackAndReopen() {
        LevelEditorController editor = OpenEditor(1);
        Tap("Palette/Jelly_Purple");
        TapCell(editor, 2, 3);
        // Back leaves for the map without saving. The wait ends once the editor controller is gone
        // and the map scene is active.
        Tap("Toolbar/Back");
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current == null && GameManager.Instance.IsActiveMapScene(), 20));
        GameManager.Instance.GotoLevelEditorScene(0);
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current != null, 20));
        GamePlayer.RunFrames(2);
        // The reopened level shows blue because the unsaved paint was dropped. Saving now writes
        // that blue.
        Assert.Equal(ElementColor.Blue, CellColor(LevelEditorController.current, 2, 3));
        Tap("Toolbar/Save");
        GamePlayer.RunFrames(2);
        Assert.Equal(ElementColor.Blue, SavedCell(2, 3).element.color);
    }

    // From the map, as the cheat panel's button does once cheats are granted; the editor opens the level of the game's config.
    private static LevelEditorController OpenEditor(int level) {
        GamePlayer.Launch();
        GameManager.Instance.GotoLevelEditorScene(level);
        // Both current and model are awaited, since the asserts below read model.id and the grid.
        Assert.True(GamePlayer.RunUntil(() => LevelEditorController.current != null && LevelEditorController.model != null, 20));
        GamePlayer.RunFrames(2);
        Assert.Equal(level, LevelEditorController.model.id);
        return LevelEditorController.current;
    }

    private static void Tap(string path) {
        // The leading slash makes GameObject.Find resolve the path from the scene root, starting
        // at the EditorUI object.
        EventSystem.Tap(GameObject.Find("/EditorUI/" + path));
    }

    private static void TapCell(LevelEditorController editor, int row, int col) {
        EventSystem.Tap(editor.grid.GetCell(row, col).gameObject);
    }

    private static ElementColor CellColor(LevelEditorController editor, int row, int col) {
        // Reads the colour number from the cell model's "element" data, so this reflects what the
        // editor shows rather than the file.
        return (ElementColor)editor.grid.GetCell(row, col).model.data["element"].GetInt("color");
    }

    private static CellConfig SavedCell(int row, int col) {
        // Reads <persistentDataPath>/LevelEditor/levels/<id>.json for the open model. For example,
        // level 2 reads levels/2.json, and the cell is taken from the first seed's first grid, by
        // row and then by column.
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "LevelEditor", "levels", LevelEditorController.model.id + ".json"));
        return new LevelConfig(MTJSON.Deserialize(saved, true).dict).seeds[0].grids[0].cells[row][col];
    }
}
