using System.IO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneContent;

public class HomeMapTests {
    [Fact]
    public void Task_SpendStarsStartsBuild_TapWhenBuiltFinishesIt() {
        GamePlayer.Run(SpendStarsAndFinishBuild);
    }

    private static void SpendStarsAndFinishBuild() {
        LaunchToMap();
        UserModel user = GameManager.Instance.User;
        user.StarInfo.AddStar(3, TrackGotSource.PassLevel);
        MapUITask task = BuildTaskPanel();

        TapTask(task, "T_GardenSofa");
        Assert.Equal(TaskStatus.Build, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(2, user.StarInfo.Star);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);

        FinishBuild("T_GardenSofa");
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(TaskStatus.Active, user.GetTaskInfo("T_GardenLamp").Status);
    }

    [Fact]
    public void Task_TooFewStars_OpensAddStarBoxAndSpendsNothing() {
        GamePlayer.Run(TapTaskWithoutStars);
    }

    private static void TapTaskWithoutStars() {
        EngineLoop.DeclarePrefab("Popup/AddStarBox", go => {
            go.AddComponent<RectTransform>();
            go.AddComponent<AddStarBox>();
        });
        LaunchToMap();
        UserModel user = GameManager.Instance.User;
        MapUITask task = BuildTaskPanel();

        TapTask(task, "T_GardenSofa");
        Assert.NotNull(Object.FindObjectOfType<AddStarBox>());
        Assert.Equal(TaskStatus.Active, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(0, user.StarInfo.StarSpent);
    }

    [Fact]
    public void Task_BuildAndSpentStarsKeptAcrossRestart() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(StartBuildAndSave, dataPath);
        GamePlayer.Run(CheckBuildAfterRestart, dataPath);
    }

    private static void StartBuildAndSave() {
        LaunchToMap();
        GameManager.Instance.User.StarInfo.AddStar(3, TrackGotSource.PassLevel);
        TapTask(BuildTaskPanel(), "T_GardenSofa");
        GameManager.Instance.SaveData();
    }

    private static void CheckBuildAfterRestart() {
        LaunchToMap();
        UserModel user = GameManager.Instance.User;
        Assert.Equal(TaskStatus.Build, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(2, user.StarInfo.Star);
        Assert.Equal(1, user.StarInfo.ReduceCount);
        FinishBuild("T_GardenSofa");
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_GardenSofa").Status);
    }

    [Fact]
    public void GiftChest_OpensWhenSpentStarsReachItsCount() {
        GamePlayer.Run(OpenGiftChest);
    }

    private static void OpenGiftChest() {
        LaunchToMap();
        UserModel user = GameManager.Instance.User;
        user.StarInfo.AddStar(2, TrackGotSource.PassLevel);
        MapUITask task = BuildTaskPanel();
        GiftListItem gift = GiftListConfig.Current.GetItem(0);
        int cash = user.Cash;

        TapTask(task, "T_GardenSofa");
        FinishBuild("T_GardenSofa");
        OpenTaskTab();
        GamePlayer.RunFrames(150);
        Assert.Equal(0, user.StarInfo.GiftIndex);

        TapTask(task, "T_GardenLamp");
        Assert.Equal(gift.star, user.StarInfo.ReduceCount);
        OpenTaskTab();
        GamePlayer.RunFrames(150);
        Assert.Equal(1, user.StarInfo.GiftIndex);
        Assert.Equal(0, user.StarInfo.ReduceCount);
        Assert.Equal(cash + gift.awardItems[0].num, user.Cash);
    }

    [Fact]
    public void BonusLevel_OpensAfterLastLevelPassed() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(PassLastLevel, dataPath);
        GamePlayer.Run(EnterBonus, dataPath);
    }

    // The player wins the last shipped level, as a level's win records it, and the game saves.
    private static void PassLastLevel() {
        LaunchToMap();
        Assert.False(BonusDataManager.Instance.isBonus);
        System.Collections.Generic.List<int> levels = GameConfig.Instance.levelIdList;
        LevelStatus status = GameManager.Instance.User.LevelStatus;
        status.Reset(levels[levels.Count - 1]);
        status.IsPass = true;
        GameManager.Instance.SaveData();
    }

    // The next start opens the bonus: its box comes up on the map, and entering it makes the
    // map's play button start a bonus level.
    private static void EnterBonus() {
        EngineLoop.DeclarePrefab("Popup/GameBonusBox", go => {
            go.AddComponent<RectTransform>();
            go.AddComponent<GameBonusBox>();
        });
        EngineLoop.DeclarePrefab("Cutscenes/Activity_Bird", go => go.AddComponent<CinemaDirector.Cutscene>());
        LaunchToMap();
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<GameBonusBox>() != null, 10));
        Assert.Equal(1, BonusDataManager.Instance.GameBonusBoxState);

        Object.FindObjectOfType<GameBonusBox>().ConfirmEnter();
        GamePlayer.RunFrames(30);
        Assert.Equal(2, BonusDataManager.Instance.GameBonusBoxState);
        Assert.True(BonusDataManager.Instance.isBonus);
        Assert.Equal(GameConfig.Instance.GetBonusLevelList()[0].id, BonusDataManager.Instance.BonusLevelStatus.Level);
    }

    [Fact]
    public void Skin_ChangePayingCoins() {
        GamePlayer.Run(ChangeSkinPayingCoins);
    }

    private static void ChangeSkinPayingCoins() {
        LaunchToMap();
        UserModel user = GameManager.Instance.User;
        SkinCustomizePanel panel = BuildSkinPanel();
        SkinItem paid = SkinConfig.Current.GetItem("Sofa", 1);
        user.AddCash(paid.coinCost, TrackGotSource.IAP);
        int cash = user.Cash;

        // The editor opens the panel for the tapped object's skin; a skin is picked and confirmed.
        panel.Show("Sofa", true, SkinCustomizePanelEntry.Edit);
        GamePlayer.RunFrames(2);
        System.Array.Find(panel.GetComponentsInChildren<SkinChoiceItem>(), i => i.name == paid.index.ToString()).OnClick();
        panel.OnClickConfirm();
        GamePlayer.RunFrames(30);

        SkinStatus status = user.GetSkinStatus("Sofa");
        Assert.Equal(cash - paid.coinCost, user.Cash);
        Assert.True(status.IsOwnSkin(paid.index));
        Assert.Equal(paid.index, status.CurrSkin);
        Assert.Equal(paid.index, MapManager.Current.Environments["Sofa"].CurrentSkinIndex);
        Assert.False(panel.IsShow);
    }

    // The map's skin panel (SkinCustomizePanel with its list of skin entries and details).
    private static SkinCustomizePanel BuildSkinPanel() {
        GameObject go = new GameObject("SkinCustomizePanel", typeof(RectTransform), typeof(ToggleGroup));
        go.SetActive(false);
        go.transform.SetParent(HopEnvController.Current.uiRoot.transform, false);
        SkinCustomizePanel panel = go.AddComponent<SkinCustomizePanel>();
        panel.buttonUIElementEffects = new[] { Child(go, "Confirm", typeof(RectTransform), typeof(UIElementEffect)).GetComponent<UIElementEffect>() };
        panel.skinInfo = Child(go, "SkinInfo", typeof(RectTransform), typeof(UIElementEffect)).GetComponent<UIElementEffect>();
        panel.scrollRect = Child(go, "Scroll", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        panel.leftView = Child(go, "Left", typeof(RectTransform));
        panel.rightView = Child(go, "Right", typeof(RectTransform));
        panel.itemsHolder = Child(Child(panel.scrollRect.gameObject, "Mask", typeof(RectTransform)), "Items", typeof(RectTransform)).transform;
        GameObject item = Child(panel.itemsHolder.gameObject, "Item", typeof(RectTransform));
        SkinChoiceItem choice = item.AddComponent<SkinChoiceItem>();
        choice.icon = Child(item, "Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        SetField(choice, "_unselected", Child(item, "Unselected", typeof(RectTransform)));
        SetField(choice, "_new", Child(item, "New", typeof(RectTransform)));
        SetField(choice, "_selected", Child(item, "Selected", typeof(RectTransform)));
        panel.items = new System.Collections.Generic.List<SkinChoiceItem> { choice };
        SetField(panel, "_selected", Child(go, "Selected", typeof(RectTransform)).transform);
        SetField(panel, "_owned", Child(go, "Owned", typeof(RectTransform)));
        SetField(panel, "_nameOwned", Label(go, "NameOwned"));
        SetField(panel, "_unowned", Child(go, "Unowned", typeof(RectTransform)));
        SetField(panel, "_nameUnowned", Label(go, "NameUnowned"));
        SetField(panel, "_coinNum", Child(go, "CoinNum", typeof(RectTransform), typeof(Text)).GetComponent<Text>());
        SetField(panel, "_cancel", Child(go, "Cancel", typeof(RectTransform)));
        go.SetActive(true);
        return panel;
    }

    // The map's home button opens the task tab; tapping a task's entry spends its stars.
    private static void TapTask(MapUITask task, string taskId) {
        OpenTaskTab();
        Button entry = System.Array.Find(task.GetComponentsInChildren<Button>(), b => b.name == taskId);
        entry.onClick.Invoke();
        GamePlayer.RunFrames(30);
    }

    private static void OpenTaskTab() {
        HopEnvController.Current.Status = HopEnvStatus.Task;
        GamePlayer.RunFrames(2);
    }

    // The build time runs out; tapping the building on the map finishes the task.
    private static void FinishBuild(string taskId) {
        GameManager.Instance.User.GetTaskInfo(taskId).SBuildTime -= TaskConfig.Current.GetItem(taskId).buildTime;
        GamePlayer.RunFrames(2);
        MapBuildingInfoObject building = System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == taskId);
        Assert.True(building.finished.activeSelf);
        building.GetComponent<EventTriggerListener>().OnPointerClick(null);
        GamePlayer.RunFrames(2);
    }

    // Starts the game as the Player does and waits until the map is shown.
    private static void LaunchToMap() {
        GamePlayer.Start();
        DeclareMapPrefabs();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched && SceneManager.GetSceneByName("MapScene").isLoaded && File.Exists(userDb) && GameManager.Instance.IsActiveMapScene()));
        GamePlayer.RunFrames(5);
    }

    // The prefab content the map's jobs run through beyond the Player's: the Garden area (the sofa
    // and the task buildings) and the gift bar's chest. Declared after Start, which declares the
    // Player's (empty) Garden, and before the map loads it.
    private static void DeclareMapPrefabs() {
        EngineLoop.DeclarePrefab("UIRewardAnimation/Gift", go => {
            go.AddComponent<RectTransform>();
            RewardBoxConfig box = go.AddComponent<RewardBoxConfig>();
            box.image = Child(go, "Image", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            box.anim = Child(go, "Anim", typeof(RectTransform), typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            box.rewardItemMoveBeginPos = go.transform;
        });
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Areas/Garden/Garden.prefab", go => {
            GameObject sofa = Child(go, "Sofa");
            GameObject skins = Child(sofa, "Skins");
            for (int i = 0; i < 3; i++) {
                Child(skins, i.ToString());
            }
            sofa.AddComponent<MapEnviromentObject>();
            foreach (string taskId in new[] { "T_GardenSofa", "T_GardenLamp" }) {
                GameObject building = Child(go, taskId, typeof(RectTransform));
                MapBuildingInfoObject info = building.AddComponent<MapBuildingInfoObject>();
                info.finished = Child(building, "Finished", typeof(RectTransform));
                info.building = Child(building, "Building", typeof(RectTransform));
                Child(info.building, "Time", typeof(RectTransform), typeof(Text));
            }
        });
    }

    // The task tab of the map screen (MapUIInfo > MapUITask with its item template and gift bar).
    private static MapUITask BuildTaskPanel() {
        GameObject info = new GameObject("MapUIInfo", typeof(RectTransform));
        info.SetActive(false);
        info.transform.SetParent(HopEnvController.Current.uiRoot.transform, false);
        MapUIInfo mapUIInfo = info.AddComponent<MapUIInfo>();
        GameObject toggle = Child(info, "TaskToggle", typeof(RectTransform), typeof(Toggle), typeof(UIElementEffect));
        toggle.GetComponent<Toggle>().graphic = Child(toggle, "On", typeof(RectTransform), typeof(Image)).GetComponent<Image>();

        GameObject panel = Child(info, "MapUITask", typeof(RectTransform));
        MapUITask task = panel.AddComponent<MapUITask>();
        task.hopEnvStatus = HopEnvStatus.Task;
        GameObject holder = Child(panel, "Items", typeof(RectTransform));
        GameObject template = Child(panel, "Item", typeof(RectTransform), typeof(Button));
        Child(template, "Icon", typeof(RectTransform), typeof(Image));
        Child(template, "Star", typeof(RectTransform), typeof(Text));
        Label(template, "Name");
        SetField(task, "_itemsHolder", holder.transform);
        SetField(task, "_itemTemplate", template);

        GameObject giftView = Child(panel, "Gift", typeof(RectTransform), typeof(Canvas), typeof(UIElementEffect));
        giftView.GetComponent<UIElementEffect>().showAction = giftView.AddComponent<UIElementEffectStableAction>();
        MapUIGift gift = giftView.AddComponent<MapUIGift>();
        gift.text = Child(giftView, "Text", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        gift.image = Child(giftView, "Bar", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        gift.grayImg = Child(giftView, "Gray", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        gift.progressImg = gift.image;
        gift.highlightMat = new Material();
        gift.highlightMatGift = new Material();
        gift.boxAnimationContainer = Child(giftView, "Box", typeof(RectTransform)).GetComponent<RectTransform>();
        gift.flowLight = Child(Child(giftView, "Light", typeof(RectTransform)), "FlowLight", typeof(RectTransform)).transform;

        mapUIInfo.backButton = Child(info, "Back", typeof(RectTransform), typeof(UIElementEffect)).GetComponent<UIElementEffect>();
        mapUIInfo.toggles = new[] { toggle.GetComponent<Toggle>() };
        mapUIInfo.mapUIs = new MapUIBase[] { task };
        SetField(mapUIInfo, "_uiEventBlocker", Child(info, "Blocker", typeof(RectTransform), typeof(Hitbox)).GetComponent<Hitbox>());
        info.SetActive(true);
        HopEnvController.Current.Status = HopEnvStatus.Normal;
        return task;
    }

    private static UITextLanguage Label(GameObject parent, string name) {
        UITextLanguage label = Child(parent, name, typeof(RectTransform), typeof(Text)).AddComponent<UITextLanguage>();
        label.checkStartKeys = new string[0];
        return label;
    }
}
