using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GamePlayer;

public class PlayLevelTests {
    [Fact]
    public void PlayLevel_SwapMakesMatchClearsRefillsAndCountsTarget_WonWithinMoves() {
        GamePlayer.Run(PlayLevelToWin);
    }

    private static void PlayLevelToWin() {
        LevelController controller = EnterLevel(1);
        LevelModel level = controller.level;
        TargetModel target = level.targets[0];
        Assert.Equal(20, level.moves);
        Assert.Equal(10, target.GetRemainNum());

        // seeds_1, row 1 reads 4 4 1 1 2 4 and (2,1) holds a 1: dragging it down lines up three 1s.
        List<ElementModel> matched = new List<ElementModel> { Element(level, 2, 1), Element(level, 1, 2), Element(level, 1, 3) };
        SwapAndSettle(2, 1, 1, 1);
        Assert.Equal(19, level.moves);
        Assert.True(target.GetRemainNum() <= 7);
        for (int row = 0; row < 6; row++) {
            for (int col = 0; col < 6; col++) {
                Assert.NotNull(Element(level, row, col));
                Assert.DoesNotContain(Element(level, row, col), matched);
            }
        }

        while (controller.PlayStep == LevelPlayStep.Playing) {
            PlayHint();
        }
        Assert.True(level.isComplete);
        Assert.True(level.moves > 0);
        Assert.Equal(GameResult.Pass, GameManager.Instance.GameResult);
    }

    [Fact]
    public void PlayLevel_SwapWithoutMatchSwapsBackAndCostsNoMove() {
        GamePlayer.Run(SwapWithoutMatch);
    }

    // seeds_1 starts 4 2 1 on row 0 under 4 4 1: swapping the first two pieces lines nothing up.
    private static void SwapWithoutMatch() {
        LevelController controller = EnterLevel(1);
        ElementModel first = Element(controller.level, 0, 0);
        ElementModel second = Element(controller.level, 0, 1);
        SwapAndSettle(0, 0, 0, 1);
        Assert.Same(first, Element(controller.level, 0, 0));
        Assert.Same(second, Element(controller.level, 0, 1));
        Assert.Equal(20, controller.level.moves);
        Assert.Equal(LevelPlayStep.Playing, controller.PlayStep);
    }

    [Fact]
    public void PlayLevel_PretzelLevelWonByBreakingItsPretzels_TopBarCountsThem() {
        GamePlayer.Run(PlayPretzelLevel);
    }

    // Level 2 asks for its four pretzels; its tutorial is passed, so that it doesn't hold the board. Each broken pretzel flies to the top bar's count.
    private static void PlayPretzelLevel() {
        LevelController controller = EnterLevel(2, 2, new[] { 1, 2, 3 });
        Assert.Equal(4, controller.level.targets[0].GetRemainNum());
        Text count = LevelTopBar.Current.GetRequireObj(0).GetComponent<Require>().numText;
        while (controller.PlayStep == LevelPlayStep.Playing) {
            PlayHint();
        }
        Assert.True(controller.level.isComplete);
        Assert.Equal(GameResult.Pass, GameManager.Instance.GameResult);
        Assert.True(GamePlayer.RunUntil(() => count.text == "0", 5));
    }

    [Fact]
    public void PlayLevel_LostWhenMovesRunOut_AddMovesOfferedThenFailed() {
        GamePlayer.Run(PlayLevelToLoss);
    }

    // The bonus level gives 2 moves for 40 pieces; closing the +5 offer fails the level and brings the start box to retry.
    private static void PlayLevelToLoss() {
        LevelController controller = EnterLevel(100001);
        LevelModel level = controller.level;
        PlayHint();
        PlayHint();
        Assert.Equal(0, level.moves);
        Assert.False(level.isComplete);
        Assert.Equal(LevelPlayStep.Ended, controller.PlayStep);
        Tap(Shown<AddFiveStep>(), "Close");
        Shown<LevelStart>();
        Assert.Equal(GameResult.Fail, GameManager.Instance.GameResult);
        Assert.True(LevelStart.IsRetry);
    }

    [Fact]
    public void PlayLevel_FourthLossOffersABoosterToBuyBeforeTheStartBox() {
        GamePlayer.Run(FourthLoss);
    }

    private static void FourthLoss() {
        LevelController controller = EnterLevel(1);
        GameManager.Instance.CurrLevelStatus.PlayCount = 3;
        controller.level.targets[0].AddNumReq(1000);
        controller.level.moves = 1;
        PlayHint();
        Tap(Shown<AddFiveStep>(), "Close");
        Tap(Shown<MorePropBuyPanel>(), "Close");
        Shown<LevelStart>();
        Assert.Equal(4, GameManager.Instance.CurrLevelStatus.PlayCount);
    }

    [Fact]
    public void QuitLevel_BackKeyOpensQuitBoxAndQuitEndsLevel() {
        GamePlayer.Run(QuitLevel);
    }

    // A player at level 5, from which the game lets a level be quit, plays level 1 again.
    private static void QuitLevel() {
        EnterLevel(1, 5);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.CheckQuitLevel() && UIManager.Instance.backBlockTime <= 0, 10));
        Input.PressKey(KeyCode.Escape);
        GamePlayer.RunFrames(1);
        Input.ReleaseKey(KeyCode.Escape);
        LevelQuit quit = Shown<LevelQuit>();
        Tap(quit, "Quit");
        Assert.Equal(GameResult.Quit, GameManager.Instance.GameResult);
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current != null && LevelStart.Current.gameObject.activeSelf && !quit.gameObject.activeSelf, 20));
    }

    [Fact]
    public void Tutorial_Level2ShowsItsOverlayAndATapGoesOnToTheSwapStep() {
        GamePlayer.Run(Level2Tutorial);
    }

    // tutoConf: level 2's moves step shows in the overlay when play starts; a tap on it (after its touch delay) brings the swap step with its picture.
    private static void Level2Tutorial() {
        EnterLevel(2, 2, new[] { 1 });
        tutoBtn view = null;
        Assert.True(GamePlayer.RunUntil(() => (view = Object.FindObjectOfType<tutoBtn>()) != null, 10));
        Assert.Equal("tutor.desc.2", view.npcViews[0].text.langKey);
        Assert.True(TutorManager.isTutorAct());
        GamePlayer.RunFrames(30);
        EventSystem.Tap(view.gameObject);
        Assert.True(GamePlayer.RunUntil(() => (view = Object.FindObjectOfType<tutoBtn>()) != null && view.npcViews[0].text.langKey == "tutor.desc.3", 10));
        Assert.NotNull(view.SourceImge.GetComponent<Image>().sprite);
        Assert.True(GameManager.Instance.User.IsTutorPassed(2));
    }

    [Fact]
    public void LevelData_EveryLevelBuildsABoardHoldingItsTargets() {
        GamePlayer.Run(BuildEveryLevel);
    }

    // Each level of the config, with its seeds_<id> entry as the loading scene adds them, builds
    // its board; the board holds pieces of each colour target and enough obstacles for each
    // obstacle target.
    private static void BuildEveryLevel() {
        Launch();
        List<LevelConfig> configs = GameConfig.Instance.levelIdList.ConvertAll(GameConfig.Instance.GetLevel);
        configs.AddRange(GameConfig.Instance.GetBonusLevelList());
        Assert.Contains(configs, conf => conf.targets.Exists(target => target.type == ItemType.Obstacle));
        Assert.Contains(configs, conf => conf.id > 100000);
        foreach (LevelConfig conf in configs) {
            conf.SetSeeds(GameConfig.Instance.GetConfig("seeds_" + conf.id).dict["seeds"].list);
            LevelModel level = new LevelModel(conf, conf.seeds[0].seedId);
            level.SetCurrentGrid(0);
            Assert.Equal(conf.moves, level.moves);
            Assert.NotEmpty(level.targets);
            foreach (TargetModel target in level.targets) {
                List<CellModel> cells = level.currentGrid.cells.SelectMany(row => row).Where(cell => cell != null).ToList();
                int onBoard = target.type == ItemType.Obstacle ? cells.Count(cell => cell.HasObstacle())
                    : cells.Count(cell => cell.HasElement() && cell.element.color == target.color);
                Assert.True(onBoard >= (target.type == ItemType.Obstacle ? target.numReq : 1), "level " + conf.id);
            }
        }
    }

    // A player who has come as far as the level (or the level reached, past the tutorial steps given) plays it from the map: the start box (with the start booster given) and its Play, then the
    // level through the loading scene until the target preview has slid away. The bonus level opens from the map's bonus branch instead.
    internal static LevelController EnterLevel(int id, int reached = 0, int[] passedTutors = null, int startBooster = -1) {
        Launch();
        foreach (int tutor in passedTutors ?? new int[0]) {
            GameManager.Instance.User.SetTutorPassed(tutor);
        }
        if (id > 100000) {
            GameManager.Instance.GotoLevelScene(id);
        } else {
            GameManager.Instance.User.LevelStatus.Reset(System.Math.Max(id, reached));
            OpenStartBox(id);
            if (startBooster >= 0) {
                GamePlayer.RunFrames(1);
                EventSystem.Tap(LevelStart.Current.props[startBooster].gameObject);
            }
            EventSystem.Tap(LevelStart.Current.buttonPlay.gameObject);
        }
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.IsOperatable(), 30));
        UnityEngine.Random.InitState(id);
        return LevelController.Current;
    }

    // The start box, as the map's play button (MapMain.OnPlayClick) opens it.
    internal static void OpenStartBox(int id) {
        PopupPanelManager.Current.ShowStartBox(id, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
        Shown<LevelStart>();
    }

    // Plays a swap of two plain pieces that the game can hint: one whose match breaks an obstacle, else the plainest (hints come heaviest first).
    internal static void PlayHint() {
        List<SwapablePair> hints = Engine.Instance.GetAllSwapablePairs(LevelController.Current.level.currentGrid.activeRange).FindAll(pair => pair.type == SwapType.Normal);
        SwapablePair hint = hints.Find(pair => new[] { pair.activeMatchInfo, pair.passiveMatchInfo }.Any(match => match != null && match.matchCells.Exists(cell => cell.HasObstacle())))
            ?? hints[hints.Count - 1];
        SwapAndSettle(hint.activeCell.row, hint.activeCell.col, hint.passiveCell.row, hint.passiveCell.col);
    }

    private static ElementModel Element(LevelModel level, int row, int col) {
        return level.currentGrid.GetCellAt(row, col).element;
    }

    // Drags a finger from one cell onto its neighbour, sees the swap start, then runs frames until the board settles or the level ends.
    internal static void SwapAndSettle(int row, int col, int toRow, int toCol) {
        LevelController controller = LevelController.Current;
        Drag(controller.level.currentGrid.GetCellAt(row, col), controller.level.currentGrid.GetCellAt(toRow, toCol));
        Assert.False(controller.IsOperatable());
        Assert.True(GamePlayer.RunUntil(() => controller.IsOperatable() || controller.PlayStep != LevelPlayStep.Playing, 20));
    }

    // The screen point at which the level's camera shows the cell's centre.
    private static Vector2 ScreenPoint(CellModel cell) {
        Camera camera = Camera.main;
        Vector3 world = LevelController.Current.currGridView.transform.TransformPoint(new Vector3(cell.col, cell.row, 0));
        Vector3 viewport = camera.WorldToViewportPoint(world);
        return new Vector2(camera.pixelRect.x + viewport.x * camera.pixelWidth, camera.pixelRect.y + viewport.y * camera.pixelHeight);
    }

    internal static void Press(CellModel cell) {
        Input.BeginTouch(0, ScreenPoint(cell));
        GamePlayer.RunFrames(1);
    }

    internal static void Release() {
        Input.EndTouch(0);
        GamePlayer.RunFrames(1);
    }

    internal static void Drag(CellModel from, CellModel to) {
        Press(from);
        Input.MoveTouch(0, ScreenPoint(to));
        GamePlayer.RunFrames(1);
        Release();
    }
}
