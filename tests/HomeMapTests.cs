/*
 * Plays the home map through scenarios, each in a fresh start of the game: every public fact hands
 * a private static scenario to GamePlayer.Run, and two facts share one data path so that a second
 * start reads what the first one saved. Scenarios launch the game, give stars or cash through
 * UserModel, and act by tapping named buttons, task entries and map buildings. They then check the
 * user model, the map's status and the UI. The helpers at the end are meant to be used in order:
 * TapTask opens the task tab when needed, and FinishBuild winds back the build time and taps the
 * finished building.
 */
using CinemaDirector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HomeMapTests {
    [Fact]
    public void Task_HomeSpendsStarsAndBuilds_TapWhenBuiltFinishesItAndOpensNext() {
        GamePlayer.Run(SpendStarsAndFinishBuild);
    }

    private static void SpendStarsAndFinishBuild() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        // Three stars go in so that the checks below can show the sofa's task took exactly one of
        // them, leaving 2.
        user.StarInfo.AddStar(3, TrackGotSource.PassLevel);

        TapTask("T_GardenSofa");
        Assert.Equal(TaskStatus.Build, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(2, user.StarInfo.Star);
        // Paying closes the task tab, so the map is back in its Normal status.
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);

        FinishBuild("T_GardenSofa");
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_GardenSofa").Status);
        // Finishing the sofa turns the lamp's task Active, the next one the player can buy.
        Assert.Equal(TaskStatus.Active, user.GetTaskInfo("T_GardenLamp").Status);
    }

    [Fact]
    public void Task_TooFewStars_OpensAddStarBoxAndSpendsNothing() {
        GamePlayer.Run(TapTaskWithoutStars);
    }

    private static void TapTaskWithoutStars() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;

        // Nothing is added to a fresh user's stars, so this tap opens the add-star box instead of
        // paying.
        TapTask("T_GardenSofa");
        Assert.NotNull(Object.FindObjectOfType<AddStarBox>());
        Assert.Equal(TaskStatus.Active, user.GetTaskInfo("T_GardenSofa").Status);
        // StarSpent at 0 shows that the refused tap took nothing.
        Assert.Equal(0, user.StarInfo.StarSpent);
    }

    [Fact]
    public void AddStarBox_ClosingOnTheMapShowsNoSkip() {
        GamePlayer.Run(CloseAddStarBox);
    }

    private static void CloseAddStarBox() {
        GamePlayer.Launch();
        TapTask("T_GardenSofa");
        // Shown waits until the box is fully up and no longer animating, so Close lands on a
        // settled box.
        GamePlayer.Tap(GamePlayer.Shown<AddStarBox>(), "Close");
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<AddStarBox>() == null, 5));
        // Closing the box on the map leaves neither the skip button nor the black bar showing.
        Assert.False(SkipButton.Current.IsShow);
        Assert.False(BlackBar.Current.IsShow);
    }

    [Fact]
    public void Task_BuildAndSpentStarsKeptAcrossRestart() {
        // Both runs use this one directory, so the second start loads the user.db written by the
        // first.
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(StartBuildAndSave, dataPath);
        GamePlayer.Run(CheckBuildAfterRestart, dataPath);
    }

    private static void StartBuildAndSave() {
        GamePlayer.Launch();
        GameManager.Instance.User.StarInfo.AddStar(3, TrackGotSource.PassLevel);
        TapTask("T_GardenSofa");
        // The save is made here, before the run ends and its load context is unloaded, so the
        // build state reaches disk.
        GameManager.Instance.SaveData();
    }

    private static void CheckBuildAfterRestart() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        Assert.Equal(TaskStatus.Build, user.GetTaskInfo("T_GardenSofa").Status);
        Assert.Equal(2, user.StarInfo.Star);
        // ReduceCount of 1 for the single spend must survive the restart along with the star
        // count.
        Assert.Equal(1, user.StarInfo.ReduceCount);
        FinishBuild("T_GardenSofa");
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_GardenSofa").Status);
    }

    [Fact]
    public void Build_SpeedUpPaysDiamondsAndFinishes() {
        GamePlayer.Run(SpeedUpBuild);
    }

    private static void SpeedUpBuild() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        user.StarInfo.AddStar(1, TrackGotSource.PassLevel);
        // The 100 cash pays for the speed-up; cash is read only after both grants, so the check
        // below measures just the speed-up's cost.
        user.AddCash(100, TrackGotSource.IAP);
        int cash = user.Cash;
        TapTask("T_GardenSofa");

        TapBuilding("T_GardenSofa");
        TimeSpeedUpBox box = GamePlayer.Shown<TimeSpeedUpBox>();
        // The cost is parsed from the box's own text and must be above 0, so the cash check below
        // proves that a payment happened.
        int cost = int.Parse(box.costText.text);
        Assert.True(cost > 0);
        // This is the file's own Tap, which finds a Button by name among the box's children.
        Tap(box.gameObject, "SpeedUp");
        Assert.Equal(cash - cost, user.Cash);
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_GardenSofa").Status);
    }

    [Fact]
    public void GiftChest_OpensWhenSpentStarsReachItsCount_ItsViewShowsTheAwardAndCloses() {
        GamePlayer.Run(OpenGiftChest);
    }

    private static void OpenGiftChest() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        // Two stars pay for the sofa and then the lamp.
        user.StarInfo.AddStar(2, TrackGotSource.PassLevel);
        // The first gift in the list: its star count is the spend that should open the chest.
        GiftListItem gift = GiftListConfig.Current.GetItem(0);
        int cash = user.Cash;

        TapTask("T_GardenSofa");
        FinishBuild("T_GardenSofa");
        OpenHome();
        // After one spend, GiftIndex is still 0 because the 150 frames on the home tab have not
        // opened the chest yet.
        GamePlayer.RunFrames(150);
        Assert.Equal(0, user.StarInfo.GiftIndex);

        TapTask("T_GardenLamp");
        // The lamp's payment brings ReduceCount up to the chest's star count, checked before the
        // home tab is reopened.
        Assert.Equal(gift.star, user.StarInfo.ReduceCount);
        OpenHome();
        GamePlayer.RunFrames(150);
        Assert.Equal(1, user.StarInfo.GiftIndex);
        Assert.Equal(0, user.StarInfo.ReduceCount);
        // The opened chest moves GiftIndex on to 1, sets ReduceCount back to 0 and adds the first
        // award's amount to cash.
        Assert.Equal(cash + gift.awardItems[0].num, user.Cash);

        // The chest's view: a tap opens it and shows its award; the next flies the award to the top bar and closes the view.
        OpenGiftView view = GamePlayer.Shown<OpenGiftView>();
        // Cash already holds the award, but the top bar still shows the old amount until the award
        // flies in.
        Assert.Equal(cash.ToString(), UserInfo.Current.goldPropertyView.text.text);
        UnityEngine.EventSystems.EventSystem.Tap(view.mainContent.gameObject);
        Assert.True(GamePlayer.RunUntil(() => view.continueWord.gameObject.activeSelf, 5));
        Assert.True(view.itemPerfab.activeSelf);
        Assert.Equal(gift.awardItems[0].num.ToString(), view.itemPerfab.GetComponentInChildren<Text>().text);
        UnityEngine.EventSystems.EventSystem.Tap(view.mainContent.gameObject);
        // Comparing with null holds once Unity destroys the view after the second tap.
        Assert.True(GamePlayer.RunUntil(() => view == null, 10));
        Assert.Equal(user.Cash.ToString(), UserInfo.Current.goldPropertyView.text.text);
    }

    [Fact]
    public void BonusLevel_OpensAfterLastLevelPassed_EnterPlaysBirdCutsceneAndPlayOpensStartBox() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(PassLastLevel, dataPath);
        GamePlayer.Run(EnterBonus, dataPath);
    }

    // The player wins the last shipped level, as a level's win records it, and the game saves.
    private static void PassLastLevel() {
        GamePlayer.Launch();
        Assert.False(BonusDataManager.Instance.isBonus);
        System.Collections.Generic.List<int> levels = GameConfig.Instance.levelIdList;
        LevelStatus status = GameManager.Instance.User.LevelStatus;
        // The last id in levelIdList is set as the current level and marked passed, as a win of
        // that level would leave it.
        status.Reset(levels[levels.Count - 1]);
        status.IsPass = true;
        GameManager.Instance.SaveData();
    }

    // The next start opens the bonus: its box comes up on the map, and its Enter plays the bird's cutscene and
    // closes the box; the map's bonus play button then opens the start box of a bonus level.
    private static void EnterBonus() {
        GamePlayer.Launch();
        GameBonusBox box = GamePlayer.Await<GameBonusBox>();
        // GameBonusBoxState is 1 while the box is up; Enter moves it to 2.
        Assert.Equal(1, BonusDataManager.Instance.GameBonusBoxState);
        GamePlayer.RunFrames(30);

        GamePlayer.Tap(box, "Enter");
        Cutscene bird = CutsceneManager.Current.Get("Activity_Bird");
        // Right after Enter, the bird cutscene is the blocking cutscene that CutsceneManager
        // reports.
        Assert.Same(bird, CutsceneManager.Current.Get(CutsceneStartType.Block));
        // Both references become null once Unity destroys the box and the finished cutscene.
        Assert.True(GamePlayer.RunUntil(() => box == null && bird == null, 10));
        Assert.Equal(2, BonusDataManager.Instance.GameBonusBoxState);
        Assert.True(BonusDataManager.Instance.isBonus);
        // The bonus run starts at the first bonus level's id.
        Assert.Equal(GameConfig.Instance.GetBonusLevelList()[0].id, BonusDataManager.Instance.BonusLevelStatus.Level);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);

        TapMapUI("ButtonPlayBonus");
        Assert.Equal("Bonus Level", GamePlayer.Shown<LevelStart>().bonusLevelTitle.GetComponent<UnityEngine.UI.Text>().text);
        // The bonus box must stay closed after the start box opens.
        Assert.Null(Object.FindObjectOfType<GameBonusBox>());
    }

    [Fact]
    public void Skin_EditorOpensPanelAndSkinIsBoughtWithCoins() {
        GamePlayer.Run(ChangeSkinPayingCoins);
    }

    private static void ChangeSkinPayingCoins() {
        UserModel user = LaunchWithSofaBuilt();
        SkinItem paid = SkinConfig.Current.GetItem("Sofa", 1);
        // Exactly the skin's coin cost is added, so the payment is visible in the cash check
        // below.
        user.AddCash(paid.coinCost, TrackGotSource.IAP);
        int cash = user.Cash;

        // Editor mode shows the sofa's indicator; tapping it opens the skin panel.
        TapMapUI("ButtonEditor");
        Assert.Equal(HopEnvStatus.Editer, HopEnvController.Current.Status);
        EventSystem.Tap(Object.FindObjectOfType<MapIndicatorObject>().gameObject);
        GamePlayer.RunFrames(5);
        SkinCustomizePanel panel = SkinCustomizePanel.Current;
        Assert.True(panel.IsShow);
        // Each skin entry in the panel is a button named by the skin's index.
        Tap(panel.gameObject, paid.index.ToString());
        Tap(panel.gameObject, "Confirm");

        SkinStatus status = user.GetSkinStatus("Sofa");
        Assert.Equal(cash - paid.coinCost, user.Cash);
        Assert.True(status.IsOwnSkin(paid.index));
        Assert.Equal(paid.index, status.CurrSkin);
        // Besides the saved status, the map's sofa environment must switch to the bought skin.
        Assert.Equal(paid.index, MapManager.Current.Environments["Sofa"].CurrentSkinIndex);
        Assert.False(panel.IsShow);
    }

    [Fact]
    public void Visit_FoundSkinTappedOnItsIndicatorIsUnlocked() {
        GamePlayer.Run(FindSkinOnVisit);
    }

    // A local visit (UserModel.GenerateVisit) dresses the sofa in the visit skin that the user lacks, as the fake skin key names it, and marks it.
    private static void FindSkinOnVisit() {
        UserModel user = LaunchWithSofaBuilt();
        SkinItem found = SkinConfig.Current.GetItem("Sofa", 3);
        Assert.True(found.unlockByVisit);
        // Index 3 can be unlocked only by a visit, and it has to start out locked for this user.
        Assert.True(user.IsLockSkin("Sofa", found.index));

        // The key is the skin's id and index joined by an underscore.
        HopEnvController.Current.SetFakeSkinKey(found.id + "_" + found.index);
        HopEnvController.Current.StartVisit(string.Empty);
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Visit, 10));
        GamePlayer.RunFrames(30);
        MapIndicatorObject indicator = Object.FindObjectOfType<MapIndicatorObject>();
        Assert.True(MapManager.Current.User.IsNoticeSkin("Sofa"));
        // The indicator's notice view marks the sofa that wears the skin the user lacks.
        Assert.True(indicator.transform.Find("Content/" + MapIndicatorObject.NoticeView).gameObject.activeSelf);
        EventSystem.Tap(indicator.gameObject);

        // The tap unlocks the skin at once; one more frame is run before the description is
        // checked.
        Assert.False(user.IsLockSkin("Sofa", found.index));
        GamePlayer.RunFrames(1);
        UITextLanguage des = HopEnvController.Current.uiRoot.GetComponentInChildren<MapUIVisit>().unlockDes;
        Assert.True(des.gameObject.activeInHierarchy);
        // The text checked is the one shown in the UI, after the skin's name has been filled in.
        Assert.Equal("New look found: " + found.Name, des.GetComponent<Text>().text);
    }

    [Fact]
    public void CharacterInfo_ShowsCharacterMetThroughTask() {
        GamePlayer.Run(ShowKnownCharacter);
    }

    private static void ShowKnownCharacter() {
        GamePlayer.Launch();
        GameManager.Instance.User.StarInfo.AddStar(1, TrackGotSource.PassLevel);
        TapTask("T_GardenSofa");
        FinishBuild("T_GardenSofa");

        OpenHome();
        // The third toggle of the info bar switches the map to CharacterInfo.
        EventSystem.Tap(MapUIInfo.Current.toggles[2].gameObject);
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.CharacterInfo, 5));
        GamePlayer.RunFrames(5);
        CharacterInfoHeadIcon head = Object.FindObjectOfType<CharacterInfoHeadIcon>();
        Assert.Equal("character.name.C1", head.GetComponentInChildren<UITextLanguage>().langKey);
        EventSystem.Tap(head.gameObject);
        GamePlayer.Await<CharacterInfoPanel>();
        // Opening the panel from the head icon clears C1's new-info flag.
        Assert.False(GameManager.Instance.User.KnownCharacters["C1"].NewInfoToCheck);
    }

    [Fact]
    public void InputName_NamesPlayerAndRefusesEmptyName() {
        GamePlayer.Run(NamePlayer);
    }

    private static void NamePlayer() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        TapMapUI("ButtonSetting");
        SettingBox settings = GamePlayer.Await<SettingBox>();
        GamePlayer.RunFrames(30);
        Tap(settings.transform.Find("NameP0").gameObject, "Unlock");
        InputNameBox box = GamePlayer.Shown<InputNameBox>();

        Tap(box.gameObject, "OK");
        Assert.False(user.HasObjectName("P0"));
        // OK with an empty field sets no name for P0 and leaves the box open.
        Assert.True(box.gameObject.activeSelf);

        // The text is set while the field is active and then the field is closed, before OK is
        // tapped.
        box.input.ActivateInputField();
        box.input.text = "Ann";
        box.input.DeactivateInputField();
        Tap(box.gameObject, "OK");
        Assert.Equal("Ann", user.PlayerName);
    }

    [Fact]
    public void WishingTree_ShowsRibbonsOfTapCountOnceItsTaskIsDone() {
        GamePlayer.Run(ShowWishingTree);
    }

    private static void ShowWishingTree() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        // Three stars pay for the sofa, the lamp and the wishing tree's task.
        user.StarInfo.AddStar(3, TrackGotSource.PassLevel);
        MapWishingTree tree = MapWishingTree.instance;
        foreach (string taskId in new[] { "T_GardenSofa", "T_GardenLamp" }) {
            TapTask(taskId);
            FinishBuild(taskId);
        }
        // The Garden's event shows the room-complete box, which is closed.
        Tap(GamePlayer.Shown<RoomCompeleteBox>().gameObject, "Close");
        user.WishingTreeTapsCount = 12;
        // With taps already counted but the tree's task not done, no tree skin shows (index -1).
        Assert.Equal(-1, tree.CurrentSkinIndex);

        TapTask("T_BedroomCleanWishtree");
        FinishBuild("T_BedroomCleanWishtree");
        // The server's count arrives as GameServerHelper sets it; the newest ribbon flies in.
        user.WishingTreeTapsCount = 13;
        // The new count selects skin 1 at once, while ribbon 2 only appears after its fly-in,
        // within 5 seconds.
        Assert.Equal(1, tree.CurrentSkinIndex);
        Assert.False(tree.CurTree.ribbons[2].gameObject.activeSelf);
        Assert.True(GamePlayer.RunUntil(() => tree.CurTree.ribbons[2].gameObject.activeSelf, 5));
        Assert.True(tree.CurTree.ribbons[1].gameObject.activeSelf);
        // The earlier ribbon stays on and the next one stays off.
        Assert.False(tree.CurTree.ribbons[3].gameObject.activeSelf);
    }

    [Fact]
    public void Characters_WalkToTheirIdlePoint() {
        GamePlayer.Run(WalkToIdlePoint);
    }

    private static void WalkToIdlePoint() {
        GamePlayer.Launch();
        Transform c1 = MapManager.Current.Charactors["C1"].transform;
        Transform idle = MapManager.Current.GetPoint("P_GardenIdle").transform.Find("C1");
        Transform rest = MapManager.Current.GetPoint("P_GardenRest").transform.Find("C1");
        // The target is whichever of the two points C1 is not standing at now, so the walk must
        // really move it.
        Transform next = c1.position == idle.position ? rest : idle;
        Assert.True(GamePlayer.RunUntil(() => c1.position == next.position, 10));
    }

    [Fact]
    public void MapCamera_OneFingerDragPans() {
        GamePlayer.Run(DragMap);
    }

    private static void DragMap() {
        GamePlayer.Launch();
        Transform camera = HopEnvController.Current.mapCamera.camera.transform;
        Vector3 start = camera.localPosition;
        Input.BeginTouch(0, new Vector2(500, 500));
        GamePlayer.RunFrames(1);
        // The finger moves 100 left and 50 down from (500, 500).
        Input.MoveTouch(0, new Vector2(400, 450));
        GamePlayer.RunFrames(1);
        Input.EndTouch(0);
        GamePlayer.RunFrames(1);
        Assert.True(camera.localPosition.x > start.x);
        // The camera pans against the finger, so both x and y go up.
        Assert.True(camera.localPosition.y > start.y);

        // A queued move in a frame without game time leaves the camera where it is.
        Vector3 paused = camera.localPosition;
        // With timeScale at 0 the frame has no game time; it is set back to 1 before the check so
        // that later frames run normally.
        Time.timeScale = 0;
        HopEnvController.Current.mapCamera.MoveToLocalPosition(Vector3.zero, 1);
        GamePlayer.RunFrames(1);
        Time.timeScale = 1;
        Assert.Equal(paused, camera.localPosition);
    }

    private static void Tap(GameObject root, string name) {
        // Only active Buttons are searched, and the first one with that name is tapped; 30 frames
        // then let the tap take effect.
        EventSystem.Tap(System.Array.Find(root.GetComponentsInChildren<Button>(), b => b.name == name).gameObject);
        GamePlayer.RunFrames(30);
        // The task's build cutscene plays once the task panel has closed.
        GamePlayer.RunUntil(() => !CutsceneManager.Current.Has(CutsceneStartType.Block), 5);
    }

    private static void TapMapUI(string name) {
        Tap(HopEnvController.Current.uiRoot.gameObject, name);
    }

    // The map's Home button opens the task tab.
    private static void OpenHome() {
        TapMapUI("ButtonHome");
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 5));
        // Two frames after the switch let the tab's entries be shown before they are tapped.
        GamePlayer.RunFrames(2);
    }

    // Tapping a task's entry in the task tab spends its stars.
    private static void TapTask(string taskId) {
        // The tab is opened only when it is not already up, so repeated TapTask calls don't tap
        // Home again.
        if (HopEnvController.Current.Status != HopEnvStatus.Task) {
            OpenHome();
        }
        Tap(HopEnvController.Current.uiRoot.gameObject, taskId);
    }

    private static void TapBuilding(string taskId) {
        // The building is picked by id among every MapBuildingInfoObject on the map.
        MapBuildingInfoObject building = System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == taskId);
        EventSystem.Tap(building.gameObject);
        GamePlayer.RunFrames(2);
    }

    // The sofa's task is paid with a star and built, so that its skins can change.
    private static UserModel LaunchWithSofaBuilt() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        user.StarInfo.AddStar(1, TrackGotSource.PassLevel);
        TapTask("T_GardenSofa");
        FinishBuild("T_GardenSofa");
        return user;
    }

    // The build time runs out; tapping the building on the map finishes the task.
    private static void FinishBuild(string taskId) {
        // Taking one full build time off the stored build start makes the build count as done; two
        // frames then let the building show its finished marker.
        GameManager.Instance.User.GetTaskInfo(taskId).SBuildTime -= TaskConfig.Current.GetItem(taskId).buildTime;
        GamePlayer.RunFrames(2);
        Assert.True(System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == taskId).finished.activeSelf);
        TapBuilding(taskId);
    }
}
