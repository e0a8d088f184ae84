using System.IO;
using System.Reflection;
using LevelEditor;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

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

    // Starts the game as the Player does and waits until the map is shown, building on the way the
    // scene and prefab content the start runs through that the Player lacks.
    internal static void LaunchToMap() {
        DeclarePrefabs();
        GamePlayer.Start();
        Assert.True(GamePlayer.RunUntil(() => UserInfo.Current != null && LoadingTips.Instance != null));
        BuildUserInfoBars();
        BuildLoadingTips();
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched && GameManager.Instance.IsActiveMapScene() && !SceneManager.GetSceneByName("LauncherScene").isLoaded));
        GamePlayer.RunFrames(5);
    }

    // The map (its MapManager; the HopEnv build gives the MapScene's HopEnvController the references
    // Unity deserializes before its Awake: map camera, UI canvases), its characters, and the
    // loading screen's animation.
    private static void DeclarePrefabs() {
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Default/HopEnv.prefab", go => {
            go.AddComponent<MapManager>();
            HopEnvController env = HopEnvController.Current;
            GameObject cameraRoot = Child(env.gameObject, "MapCamera");
            GameObject camera = Child(cameraRoot, "Camera", typeof(Camera));
            env.mapCamera = cameraRoot.AddComponent<MapCamera>();
            env.mapCamera.camera = camera.GetComponent<Camera>();
            env.uiRoot = Child(env.gameObject, "UIRoot", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            env.uiOverlayRoot = Child(env.gameObject, "UIOverlayRoot", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        });
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Charactors.prefab", go => {
            GameObject c1 = Child(go, "C1", typeof(UnityEngine.AI.NavMeshAgent), typeof(Animator));
            Child(c1, "Mesh", typeof(SkinnedMeshRenderer));
            c1.AddComponent<MapCharactorObject>().skins = new[] { new Mesh() };
        });
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Areas/Garden/Garden.prefab", go => { });
        EngineLoop.DeclarePrefab("LoadingAnim", go => {
            LoadingScreenAnim anim = go.AddComponent<LoadingScreenAnim>();
            anim.background = Child(go, "Background", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            anim.MidPic = new SkeletonGraphic[3];
            for (int i = 0; i < anim.MidPic.Length; i++) {
                anim.MidPic[i] = Child(go, "MidPic" + i, typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            }
        });
    }

    // LoadingTips' canvas and progress bar (LauncherScene).
    private static void BuildLoadingTips() {
        LoadingTips tips = LoadingTips.Instance;
        SetField(tips, "_uiCanvas", tips.gameObject.AddComponent<Canvas>());
        GameObject bar = Child(tips.gameObject, "ProgressBar");
        bar.SetActive(false);
        ProgressBar progressBar = bar.AddComponent<ProgressBar>();
        SetField(progressBar, "fillImage", Child(bar, "Fill", typeof(Image)).GetComponent<Image>());
        SetField(progressBar, "progressText", Child(bar, "Text", typeof(Text)).GetComponent<Text>());
        SetField(tips, "_progressBar", progressBar);
    }

    // UserInfo's lives, gold and star bars (LauncherScene), as ShopTests and HomeMapTests build them.
    private static void BuildUserInfoBars() {
        UserInfo userInfo = UserInfo.Current;
        GameObject holder = new GameObject("Bars");
        holder.SetActive(false);
        GameObject heart = Child(holder, "Heart", typeof(UIElementEffect));
        userInfo.heartView = heart.GetComponent<UIElementEffect>();
        userInfo.heartPlusView = Child(heart, "Plus");
        userInfo.heartNum = Child(heart, "Num", typeof(Text)).GetComponent<Text>();
        userInfo.heartCoolDown = Child(heart, "CoolDown", typeof(Text)).GetComponent<Text>();
        EnergyPropertyView energyView = heart.AddComponent<EnergyPropertyView>();
        energyView.text = userInfo.heartNum;
        energyView.coolDown = userInfo.heartCoolDown;
        energyView.fullView = Child(heart, "Full");
        energyView.energyIcon = userInfo.energyIcon = Child(heart, "Icon");
        energyView.unlimitedIcon = userInfo.unlimitedEnergyIcon = Child(heart, "Unlimited");
        userInfo.energyPropertyView = energyView;

        GameObject gold = Child(holder, "Gold", typeof(UIElementEffect));
        userInfo.goldView = gold.GetComponent<UIElementEffect>();
        userInfo.goldPlusView = Child(gold, "Plus");
        GoldPropertyView goldView = gold.AddComponent<GoldPropertyView>();
        goldView.text = Child(gold, "Num", typeof(Text)).GetComponent<Text>();
        goldView.icon = Child(gold, "Anim", typeof(SkeletonGraphic)).transform;
        userInfo.goldIcon = Child(gold, "Icon", typeof(Image));
        SetField(goldView, "_iconUI", userInfo.goldIcon);
        userInfo.goldPropertyView = goldView;

        GameObject star = Child(holder, "Star", typeof(UIElementEffect));
        userInfo.starView = star.GetComponent<UIElementEffect>();
        StarPropertyView starView = star.AddComponent<StarPropertyView>();
        starView.text = Child(star, "Num", typeof(Text)).GetComponent<Text>();
        starView.decreaseNumEff = Child(star, "Decrease", typeof(Text)).GetComponent<Text>();
        starView.dereaseAlphaCurve = new AnimationCurve();
        starView.icon = Child(star, "Anim", typeof(SkeletonGraphic)).transform;
        SetField(starView, "_iconAnim", starView.icon.GetComponent<SkeletonGraphic>());
        userInfo.starIcon = Child(star, "Icon", typeof(Image));
        SetField(starView, "_iconUI", userInfo.starIcon);
        userInfo.starPropertyView = starView;

        holder.transform.SetParent(userInfo.transform, false);
        holder.SetActive(true);
    }

    internal static GameObject Child(GameObject parent, string name, params System.Type[] components) {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    internal static void SetField(object target, string name, object value) {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
