using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneContent;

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
        SwapAndSettle(controller, 2, 1, 1, 1);
        Assert.Equal(19, level.moves);
        Assert.True(target.GetRemainNum() <= 7);
        for (int row = 0; row < 6; row++) {
            for (int col = 0; col < 6; col++) {
                Assert.NotNull(Element(level, row, col));
                Assert.DoesNotContain(Element(level, row, col), matched);
            }
        }

        while (controller.PlayStep == LevelPlayStep.Playing) {
            PlayHint(controller);
        }
        Assert.True(level.isComplete);
        Assert.True(level.moves > 0);
        Assert.Equal(LevelPlayStep.JammingTime, controller.PlayStep);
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
        SwapAndSettle(controller, 0, 0, 0, 1);
        Assert.Same(first, Element(controller.level, 0, 0));
        Assert.Same(second, Element(controller.level, 0, 1));
        Assert.Equal(20, controller.level.moves);
        Assert.Equal(LevelPlayStep.Playing, controller.PlayStep);
    }

    [Fact]
    public void PlayLevel_LostWhenMovesRunOut() {
        GamePlayer.Run(PlayLevelToLoss);
    }

    // The bonus level gives 2 moves for 40 pieces.
    private static void PlayLevelToLoss() {
        LevelController controller = EnterLevel(100001);
        LevelModel level = controller.level;
        PlayHint(controller);
        PlayHint(controller);
        Assert.Equal(0, level.moves);
        Assert.False(level.isComplete);
        Assert.Equal(LevelPlayStep.Ended, controller.PlayStep);
    }

    [Fact]
    public void LevelData_EveryLevelBuildsABoardHoldingItsTargets() {
        GamePlayer.Run(BuildEveryLevel);
    }

    // Each level of the config, with its seeds_<id> entry as the loading scene adds them, builds
    // its board; the board holds pieces of each colour target and enough obstacles for each
    // obstacle target.
    private static void BuildEveryLevel() {
        GamePlayer.Start();
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance != null && GameManager.Instance.isLaunched));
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

    // Starts the game, goes from the map to the level as the level-start button does, and starts
    // play as the target preview does when it slides away.
    private static LevelController EnterLevel(int id) {
        DeclareLevelContent();
        GamePlayer.Start();
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance != null && GameManager.Instance.isMapScene()));
        GameManager.Instance.GotoLevelScene(id);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.PlayStep == LevelPlayStep.Start, 10));
        UnityEngine.Random.InitState(id);
        LevelController.Current.LevelDoStart();
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.IsOperatable(), 10));
        return LevelController.Current;
    }

    // Plays the plainest swap of two plain pieces that the game can hint (hints come heaviest first).
    private static void PlayHint(LevelController controller) {
        List<SwapablePair> hints = Engine.Instance.GetAllSwapablePairs(controller.level.currentGrid.activeRange);
        SwapablePair hint = hints.FindLast(pair => pair.type == SwapType.Normal);
        SwapAndSettle(controller, hint.activeCell.row, hint.activeCell.col, hint.passiveCell.row, hint.passiveCell.col);
    }

    private static ElementModel Element(LevelModel level, int row, int col) {
        return level.currentGrid.GetCellAt(row, col).element;
    }

    // Drags a finger from one cell onto its neighbour, as the grid's TouchSimulator reports it to
    // the controller, sees the swap start, then runs frames until the board settles or the level ends.
    private static void SwapAndSettle(LevelController controller, int row, int col, int toRow, int toCol) {
        Touch(controller, "OnTouchBegan", row, col);
        Touch(controller, "OnTouchMoved", toRow, toCol);
        Touch(controller, "OnTouchEnded", toRow, toCol);
        Assert.False(controller.IsOperatable());
        Assert.True(GamePlayer.RunUntil(() => controller.IsOperatable() || controller.PlayStep != LevelPlayStep.Playing, 20));
    }

    private static void Touch(LevelController controller, string handler, int row, int col) {
        typeof(LevelController).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { new Vector2(col, row) });
    }

    // Content that Unity keeps in scene and prefab files: the level scene's LevelController with its board and bars, and the prefabs the
    // board and its effects load.
    private static void DeclareLevelContent() {
        EngineLoop.DeclarePrefab("Level/Grid/Grid", go => {
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<TouchSimulator>();
            go.AddComponent<Grid>();
        });
        foreach (string spine in new[] { "Level/Elements/SpineBrick", "Level/Grid/SpineSelect", "Level/Grid/SpineCombo" }) {
            EngineLoop.DeclarePrefab(spine, go => {
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SkeletonAnimation>();
            });
        }
        // A striped or square bomb: six cells the bomb's shape lights, sparkles to light them with.
        EngineLoop.DeclarePrefab("Level/Elements/SpineNewBomb", go => {
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SkeletonAnimation>();
            for (int i = 0; i < 6; i++) {
                Child<Transform>(Child<Transform>(go, "Cell" + i).gameObject, "Sparkle");
            }
        });
        foreach (string curve in new[] { "ItemFlyCurve1", "ItemFlyCurve2", "CollectionFlyCurve", "CollectionFlyCurve1", "ThrowFlyCurve", "starFlyCurve",
            "Plus5FlyCurve", "GoldFlyCurve", "GoldFlyCurve1", "PopcornFlyCurve", "MusicBalloonFlyCurve", "ChandelierFlyCurve", "CandlelabraCurue" }) {
            EngineLoop.DeclarePrefab("Popup/" + curve, go => go.AddComponent<AnimCurveTemplate>());
        }
        List<string> effects = new List<string> { "brick_change/brick_move", "progressUI/progress_flying_hua", "progressUI/progress_hua", "bomb_still/bomb_lead", "bomb/bomb" };
        for (int color = 1; color <= 6; color++) {
            effects.Add("brick_eliminate/brick" + color + "_eliminate");
        }
        foreach (string effect in effects) {
            EngineLoop.DeclarePrefab("Effects/Particle/" + effect, go => { });
        }
        foreach (string color in new[] { "red", "orange", "yellow", "green", "blue", "purple" }) {
            EngineLoop.DeclarePrefab("Effects/Particle/" + color + "_score/" + color + "_score", ScorePopup);
        }
        SceneManager.sceneLoaded += (scene, mode) => {
            if (scene.name == "LevelScene") {
                BuildLevelScene();
            }
        };
    }

    private static void ScorePopup(GameObject prefab) {
        prefab.AddComponent<iTweenEvent>();
        Child<TextMesh>(Child<Transform>(prefab, "Score + ...").gameObject, "Score");
        foreach (string power in new[] { "Power_mini", "Power_med", "Power_high" }) {
            Child<Transform>(prefab, power).gameObject.SetActive(false);
        }
    }

    private static void BuildLevelScene() {
        new GameObject("AnimCurveManager", typeof(AnimCurveManager));
        GameObject root = new GameObject("Level");
        Build<EffectController>(root, "Effects", effects => {
            effects.uiEffectsHolder = new GameObject("UIEffects", typeof(QuabeRex.Utils.SortingLayerHelper)).transform;
            effects.gridEffectsHolder = new GameObject("GridEffects").transform;
        });
        Build<LevelController>(root, "LevelController", level => {
            level.bgHolder = new GameObject("Bg").transform;
            level.board = new GameObject("Board").transform;
            level.gridCamera = Child<GridCamera>(level.board.gameObject, "GridCamera");
            level.gridsHolder = Child<Transform>(level.gridCamera.gameObject, "Grids");
            level.gridMask = Build<GridMask>(level.gridCamera.gameObject, "GridMask", mask => {
                mask.maskMaterial = new Material();
                mask.maskedMaterial = new Material();
                mask.unmaskedMaterial = new Material();
                mask.gridCamera = level.gridCamera;
            });
            level.gridBorder = Build<GridBorder>(level.gridCamera.gameObject, "GridBorder", border => {
                border.borderTexture = new Texture2D(416, 416);
                border.borderMaterial = new Material();
                border.borderMaterialDefault = new Material();
                border.gridCamera = level.gridCamera;
            });
            level.settingBar = Child<SettingsBar>(root, "SettingsBar");
            level.topBar = Build<LevelTopBar>(root, "TopBar", bar => {
                SetField(bar, "scoreSlider", Build<ProgressBar>(bar.gameObject, "Score", p => SetField(p, "fillImage", Child<Image>(p.gameObject, "Fill"))));
                SetField(bar, "stepLeftLabel", Child<Text>(bar.gameObject, "StepLeft"));
                SetField(bar, "movesPanel", Build<TopBarMovesPanel>(bar.gameObject, "Moves", moves => {
                    SetField(moves, "onesSpine", Child<SkeletonGraphic>(moves.gameObject, "Ones"));
                    SetField(moves, "tensSpine", Child<SkeletonGraphic>(moves.gameObject, "Tens"));
                }));
                GameObject targets = Child<Transform>(bar.gameObject, "Targets").gameObject;
                SetField(bar, "requires", new[] { Require(targets), Require(targets), Require(targets) });
                bar.progressIcon = Child<SkeletonGraphic>(bar.gameObject, "ProgressIcon");
                bar.CoinGO = Child<Transform>(bar.gameObject, "Coin");
            });
        });
    }

    private static GameObject Require(GameObject parent) {
        Require require = Child<Require>(parent, "Require");
        require.numText = Child<Text>(require.gameObject, "Num");
        require.completeMark = Child<Transform>(require.gameObject, "Complete").gameObject;
        return require.gameObject;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    // Adds T on an inactive child and sets its references before activating it, as a scene load
    // gives a script its serialized fields before Awake.
    private static T Build<T>(GameObject parent, string name, Action<T> fill) where T : Component {
        GameObject child = new GameObject(name);
        child.SetActive(false);
        child.transform.SetParent(parent.transform, false);
        T component = child.AddComponent<T>();
        fill(component);
        child.SetActive(true);
        return component;
    }
}
