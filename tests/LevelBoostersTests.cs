using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneContent;

public class LevelBoostersTests {
    [Fact]
    public void StartLevel_StartBoxWithStartBoosterSpendsLifeAndPlacesBooster() {
        GamePlayer.Run(StartLevelWithBooster);
    }

    private static void StartLevelWithBooster() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int lives = user.EnergyStatus.Energy;
        int stripes = user.GetStartProp(StartPropType.Stripe);

        PopupPanelManager.Current.ShowStartBox(1, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current != null && LevelStart.Current.gameObject.activeSelf && !LevelStart.Current.IsShowOrHide(), 10));
        GamePlayer.RunFrames(1);
        LevelStart.Current.props[0].OnClick();
        LevelStart.Current.OnPlay();
        Assert.Equal(lives - 1, user.EnergyStatus.Energy);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.PlayStep == LevelPlayStep.Playing, 20));
        Assert.True(GamePlayer.RunUntil(() => user.GetStartProp(StartPropType.Stripe) == stripes - 1, 20));
        GamePlayer.RunFrames(30);
        Assert.Equal(new List<int> { (int)BombType.Horizontal, (int)BombType.Vertical }, Bombs());
    }

    [Fact]
    public void StartLevel_NoLivesLeftOpensLivesBoxAndStaysOnMap() {
        GamePlayer.Run(StartLevelWithoutLives);
    }

    private static void StartLevelWithoutLives() {
        Launch();
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        lives.ReduceEnergy(lives.Energy);
        PopupPanelManager.Current.ShowStartBox(1, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current != null && LevelStart.Current.gameObject.activeSelf && !LevelStart.Current.IsShowOrHide(), 10));

        LevelStart.Current.OnPlay();
        EnergyBox box = null;
        Assert.True(GamePlayer.RunUntil(() => (box = Object.FindObjectOfType<EnergyBox>()) != null && box.gameObject.activeSelf && !LevelStart.Current.gameObject.activeSelf, 10));
        GamePlayer.RunFrames(60);
        Assert.True(GameManager.Instance.isMapScene());
        Assert.False(SceneManager.GetSceneByName("LevelScene").isLoaded);
        Assert.Equal(0, lives.Energy);
    }

    [Fact]
    public void StartBooster_NoneLeftBuysPackForDiamondsAndBackToStartBox() {
        GamePlayer.Run(BuyStartBooster);
    }

    private static void BuyStartBooster() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.ReduceStartProp(StartPropType.Stripe, user.GetStartProp(StartPropType.Stripe), TrackGotSource.none);
        int cash = user.Cash;
        PopupPanelManager.Current.ShowStartBox(1, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current != null && LevelStart.Current.gameObject.activeSelf && !LevelStart.Current.IsShowOrHide(), 10));
        GamePlayer.RunFrames(1);

        LevelStart.Current.props[0].OnClick();
        PropBuyBox box = null;
        Assert.True(GamePlayer.RunUntil(() => (box = Object.FindObjectOfType<PropBuyBox>()) != null && box.gameObject.activeSelf && !box.IsShowOrHide(), 10));
        Assert.False(LevelStart.Current.gameObject.activeSelf);
        box.OnBuyItem();
        // PropPay row 1: three stripes for 30 diamonds.
        Assert.Equal(cash - 30, user.Cash);
        Assert.Equal(3, user.GetStartProp(StartPropType.Stripe));
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current.gameObject.activeSelf && !box.gameObject.activeSelf, 10));
        Assert.Empty(GameManager.Instance.SelectedStartPropDict);
    }

    [Fact]
    public void Booster_SpoonFromBottomBarBreaksTappedPieceAndIsSpent() {
        GamePlayer.Run(UseSpoon);
    }

    private static void UseSpoon() {
        Launch();
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int spoons = user.GetProp(PropsType.Spoon);
        Assert.True(spoons > 0);
        CellModel cell = LevelController.Current.level.currentGrid.GetActiveCellAt(4, 4);
        ElementModel piece = cell.element;

        LevelBottomBar.Current.GetItem(PropsType.Spoon).GetComponent<LevelBottomBarItem>().OnCliked();
        Touch(cell);
        Assert.Equal(spoons - 1, user.GetProp(PropsType.Spoon));
        Assert.True(GamePlayer.RunUntil(() => cell.element != piece && LevelController.Current.IsOperatable(), 20));
        Assert.Equal(LevelController.Current.conf.moves, LevelController.Current.level.moves);
    }

    [Fact]
    public void AddMoves_OutOfMovesBuysFiveMoreForDiamondsAndPlayGoesOn() {
        GamePlayer.Run(BuyFiveMoves);
    }

    private static void BuyFiveMoves() {
        Launch();
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        LevelController level = LevelController.Current;
        AddFiveStep box = RunOutOfMoves();
        Assert.Equal(0, level.level.moves);
        Assert.Equal(LevelPlayStep.Ended, level.PlayStep);

        box.OnAdd5Moves();
        // AddMoves row 1: five moves for 10 diamonds.
        Assert.Equal(cash - 10, user.Cash);
        Assert.True(GamePlayer.RunUntil(() => level.PlayStep == LevelPlayStep.Playing, 20));
        Assert.Equal(5, level.level.moves);
    }

    [Fact]
    public void AddMoves_SecondTimeInLevelCostsMoreAndBringsStripeBooster() {
        GamePlayer.Run(BuyFiveMovesTwice);
    }

    private static void BuyFiveMovesTwice() {
        Launch();
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        LevelController level = LevelController.Current;
        RunOutOfMoves().OnAdd5Moves();
        Assert.True(GamePlayer.RunUntil(() => level.IsOperatable(), 20));
        Assert.Empty(Bombs());
        int cash = user.Cash;

        RunOutOfMoves().OnAdd5Moves();
        // AddMoves row 2: five moves and a stripe booster for 20 diamonds.
        Assert.Equal(cash - 20, user.Cash);
        Assert.True(GamePlayer.RunUntil(() => level.PlayStep == LevelPlayStep.Playing && Bombs().Count == 2, 20));
        Assert.Equal(new List<int> { (int)BombType.Horizontal, (int)BombType.Vertical }, Bombs());
    }

    // Plays the last move and waits for the out-of-moves box to be up.
    private static AddFiveStep RunOutOfMoves() {
        LevelController.Current.level.moves = 1;
        Swap();
        AddFiveStep box = null;
        Assert.True(GamePlayer.RunUntil(() => (box = Object.FindObjectOfType<AddFiveStep>()) != null && box.gameObject.activeSelf && !box.IsShowOrHide(), 20));
        return box;
    }

    [Fact]
    public void WinReward_LastTargetCollectedPaysStarAndCoinsThenBackToMap() {
        GamePlayer.Run(WinLevel);
    }

    private static void WinLevel() {
        Launch();
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        int stars = user.StarInfo.Star;
        LevelController level = LevelController.Current;
        TargetModel target = level.level.targets[0];
        target.AddNumElim(target.GetRemainNum());
        level.level.moves = 1;
        Swap();
        UILevelReward reward = null;
        Assert.True(GamePlayer.RunUntil(() => (reward = Object.FindObjectOfType<UILevelReward>()) != null && reward.gameObject.activeSelf, 30));
        int coins = LevelTopBar.Current.CoinReward;
        Assert.True(coins > 0);
        Assert.Equal(cash + coins, user.Cash);
        Assert.Equal(stars + 1, user.StarInfo.Star);
        Assert.True(GameManager.Instance.CurrLevelStatus.IsPass);

        Assert.True(GamePlayer.RunUntil(() => { reward.OnClick(reward.gameObject); return GameManager.Instance.isMapScene(); }, 30));
    }

    // Starts the level as LevelStart.OnPlay does and waits for the board to settle. The target is
    // put out of reach, so that no cascade wins the level by chance.
    private static void EnterLevel(int level) {
        GameManager.Instance.GotoLevelScene(level);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.IsOperatable(), 30));
        UnityEngine.Random.InitState(level);
        LevelController.Current.level.targets[0].AddNumReq(1000);
    }

    // The subtypes of the bombs on the board, in order.
    private static List<int> Bombs() {
        List<int> bombs = new List<int>();
        foreach (List<CellModel> row in LevelController.Current.level.currentGrid.cells) {
            foreach (CellModel cell in row) {
                if (cell != null && cell.HasElement() && cell.element.type == ElementType.Bomb) {
                    bombs.Add(cell.element.subType);
                }
            }
        }
        bombs.Sort();
        return bombs;
    }

    // A drag that swaps two plain pieces into a match that makes no special piece.
    private static void Swap() {
        GridModel grid = LevelController.Current.level.currentGrid;
        SwapablePair pair = Engine.Instance.GetAllSwapablePairs(grid.activeRange).Find(p =>
            !p.activeCell.element.isBomb && !p.passiveCell.element.isBomb
            && (p.activeMatchInfo == null || p.activeMatchInfo.complex == null)
            && (p.passiveMatchInfo == null || p.passiveMatchInfo.complex == null));
        Touch(pair.activeCell);
        Drag(pair.passiveCell);
    }

    // A finger landing on the cell, as the grid's touch source reports it.
    private static void Touch(CellModel cell) {
        TouchSimulator toucher = LevelController.Current.currGridView.toucher;
        System.Action<Vector2> began = (System.Action<Vector2>)toucher.GetType().GetField("_onTouchBegan", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(toucher);
        began(new Vector2(cell.col, cell.row));
    }

    private static void Drag(CellModel cell) {
        TouchSimulator toucher = LevelController.Current.currGridView.toucher;
        System.Action<Vector2> moved = (System.Action<Vector2>)toucher.GetType().GetField("_onTouchMoved", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(toucher);
        moved(new Vector2(cell.col, cell.row));
    }

    private static void Launch() {
        DeclarePrefabs();
        SceneManager.sceneLoaded += BuildLevelScene;
        GamePlayer.Start();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched && SceneManager.GetSceneByName("MapScene").isLoaded && File.Exists(userDb)));
    }

    private static void DeclarePrefabs() {
        EngineLoop.DeclarePrefab("Popup/Startbox", box => {
            LevelStart start = box.AddComponent<LevelStart>();
            start.levelTitle = LangText<UITextLanguage>(box, "LevelTitle");
            start.bonusLevelTitle = LangText<UITextLanguage>(box, "BonusLevelTitle");
            start.buttonPlay = Child<Button>(box, "ButtonPlay");
            start.buttonRetry = Child<Button>(box, "ButtonRetry");
            start.props = new Prop[3];
            for (int i = 0; i < 3; i++) {
                Prop prop = Child<Prop>(box, "Prop" + i);
                foreach (string view in new[] { "lockedView", "unlockedView", "selectedView", "numView", "addView" }) {
                    SetField(prop, view, Child<RectTransform>(prop.gameObject, view).gameObject);
                }
                SetField(prop, "numLabel", Child<Text>(prop.gameObject, "numLabel"));
                SetField(prop, "itemRender", Child<Image>(prop.gameObject, "itemRender"));
                start.props[i] = prop;
            }
            start.ItemCollections = new Require[3];
            for (int i = 0; i < 3; i++) {
                start.ItemCollections[i] = NewRequire(box, "Require" + i);
            }
        });
        EngineLoop.DeclarePrefab("Popup/PropBuyBox", box => {
            PropBuyBox buy = box.AddComponent<PropBuyBox>();
            buy.titleText = LangText<UITextLanguagePropName>(box, "Title");
            buy.desText = LangText<UITextLanguagePropDes>(box, "Description");
            buy.numText = Child<Text>(box, "Num");
            buy.buttonText = Child<Text>(box, "Price");
            buy.buyName = LangText<UITextLanguagePropNameBuy>(box, "BuyName");
            buy.icon = Child<Image>(box, "Icon");
        });
        EngineLoop.DeclarePrefab("Popup/EnergyBox", box => {
            EnergyBox energy = box.AddComponent<EnergyBox>();
            energy.mainContent = Child<RectTransform>(box, "Main");
            energy.fullView = Child<RectTransform>(box, "Full").gameObject;
            energy.fullSendButton = Child<RectTransform>(energy.fullView, "Send").gameObject;
            energy.countdownView = Child<RectTransform>(box, "Countdown").gameObject;
            energy.countdownText = Child<Text>(energy.countdownView, "Time");
            energy.countdownBuyButtonCostText = Child<Text>(energy.countdownView, "Cost");
            energy.countdownAskButton = Child<RectTransform>(energy.countdownView, "Ask").gameObject;
            energy.titleFull = Child<RectTransform>(box, "TitleFull").gameObject;
            energy.titleCountDown = Child<RectTransform>(box, "TitleCountdown").gameObject;
            energy.flyProp = Child<FlyProp>(box, "FlyLives");
            GameObject ads = Child<Button>(box, "Ads").gameObject;
            SetField(energy, "_adsButton", ads.AddComponent<AdsButtonEnergy>());
        });
        EngineLoop.DeclarePrefab("Popup/LevelRequirePreview", box => {
            LevelRequirePreview preview = box.AddComponent<LevelRequirePreview>();
            preview.Requires = new[] { NewRequire(box, "Require0"), NewRequire(box, "Require1"), NewRequire(box, "Require2") };
        });
        EngineLoop.DeclarePrefab("Popup/Add5", box => {
            AddFiveStep add = box.AddComponent<AddFiveStep>();
            add.mainContent = Child<RectTransform>(box, "Main");
            add.moneyCostLabel = Child<Text>(box, "Cost");
            add.LabelCountdown = Child<Text>(box, "Countdown");
            add.Requires = new[] { NewRequire(box, "Require0"), NewRequire(box, "Require1"), NewRequire(box, "Require2") };
            add.Add5Info = Child<RectTransform>(box, "Add5Info").gameObject;
            GameObject award = Child<RectTransform>(add.Add5Info, "AwardItem").gameObject;
            GameObject content = Child<RectTransform>(award, "Content").gameObject;
            Child<Image>(content, "Image");
            Child<Text>(content, "num");
            Child<RectTransform>(add.Add5Info, "PlusText");
            add.Add5Icon = Child<RectTransform>(box, "Add5Icon").gameObject;
            Child<Text>(add.Add5Icon, "Num");
            add.CatSpine = Child<SkeletonGraphic>(box, "Cat");
        });
        EngineLoop.DeclarePrefab("Popup/congratulation", tip => {
            tip.AddComponent<CongratulationTip>().mainContent = Child<RectTransform>(tip, "Main");
        });
        EngineLoop.DeclarePrefab("Popup/StarAwards", box => {
            UILevelReward reward = box.AddComponent<UILevelReward>();
            reward.LabelCoinReward = Child<Text>(Child<RectTransform>(box, "Coins").gameObject, "Label");
            reward.starAwardSpine1 = Child<SkeletonGraphic>(box, "StarAward");
            reward.starAwardSpine2 = Child<SkeletonGraphic>(box, "BonusAward");
            reward.continueWord = Child<Text>(box, "Continue");
            reward.starFlySpine = Child<SkeletonAnimation>(box, "StarFly");
            reward.starFlyCtlPoint1 = Child<Transform>(box, "Ctl1");
            reward.starFlyCtlPoint2 = Child<Transform>(box, "Ctl2");
            reward.flyStarObj = Child<Transform>(box, "FlyStar").gameObject;
            GameObject ads = Child<RectTransform>(box, "DoubleCoins").gameObject;
            ads.AddComponent<Button>();
            ads.AddComponent<CanvasGroupFade>();
            SetField(reward, "_adsButton", ads.AddComponent<AdsButtonColdDownDoubleLevelWinCoins>());
        });
        EngineLoop.DeclarePrefab("Level/Grid/Grid", grid => {
            grid.AddComponent<BoxCollider2D>();
            grid.AddComponent<TouchSimulator>();
            grid.AddComponent<Grid>();
        });
        foreach (string curve in new[] { "ItemFlyCurve1", "ItemFlyCurve2", "CollectionFlyCurve", "CollectionFlyCurve1", "ThrowFlyCurve", "starFlyCurve", "Plus5FlyCurve",
                "GoldFlyCurve", "GoldFlyCurve1", "PopcornFlyCurve", "MusicBalloonFlyCurve", "ChandelierFlyCurve", "CandlelabraCurue" }) {
            EngineLoop.DeclarePrefab("Popup/" + curve, go => go.AddComponent<AnimCurveTemplate>());
        }
        foreach (string curve in new[] { "YunSlideDown", "YunSlideUp" }) {
            EngineLoop.DeclarePrefab("CurveTemplate/" + curve, go => go.AddComponent<CurveTemplate>());
        }
        EngineLoop.DeclarePrefab("Level/Elements/SpineNewBomb", bomb => {
            bomb.AddComponent<MeshRenderer>();
            bomb.AddComponent<SkeletonAnimation>();
            for (int i = 0; i < 6; i++) {
                Child<Transform>(Child<Transform>(bomb, "Cell" + i).gameObject, "Sparkle");
            }
        });
        foreach (string effect in new[] { "Effects/Particle/bomb/bomb", "Effects/Particle/item_highlight/item_highlight", "Effects/Particle/number/fly_number", "Effects/Particle/number/arrived_number", "Effects/Particle/Gold/Gold_arrived", "Effects/Spine/Bomb/SpineZhaSquare",
                "Effects/Particle/explode_striped_hop/zha_shu", "Effects/Particle/explode_striped_hop/zha_heng", "Effects/Particle/progressUI/progress_flying_hua", "Effects/Particle/progressUI/progress_hua",
                "Effects/Particle/Gold/Star_flying_y", "Effects/Spine/Gold2", "Effects/Particle/Gold/Gold_flying_y", "Effects/Particle/brick_change/brick_move",
                "Effects/Particle/brick_eliminate/brick1_eliminate", "Effects/Particle/brick_eliminate/brick2_eliminate", "Effects/Particle/brick_eliminate/brick3_eliminate",
                "Effects/Particle/brick_eliminate/brick4_eliminate", "Effects/Particle/brick_eliminate/brick5_eliminate", "Effects/Particle/brick_eliminate/brick6_eliminate" }) {
            EngineLoop.DeclarePrefab(effect, go => { });
        }
        foreach (string color in new[] { "red", "orange", "yellow", "green", "blue", "purple" }) {
            EngineLoop.DeclarePrefab("Effects/Particle/" + color + "_score/" + color + "_score", score => {
                Child<TextMesh>(Child<Transform>(score, "Score + ...").gameObject, "Score");
                foreach (string power in new[] { "Power_mini", "Power_med", "Power_high" }) {
                    Child<Transform>(score, power).gameObject.SetActive(false);
                }
                score.AddComponent<iTweenEvent>();
            });
        }
        foreach (string spine in new[] { "Level/Elements/SpineBrick", "Level/Grid/SpineSelect", "Level/Grid/SpineCombo" }) {
            EngineLoop.DeclarePrefab(spine, go => {
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SkeletonAnimation>();
            });
        }
    }

    // The LevelScene's content that the scene file holds: the level controller with its board, bars and effects.
    private static void BuildLevelScene(Scene scene, LoadSceneMode mode) {
        if (scene.name != "LevelScene") {
            return;
        }
        GameObject root = new GameObject("Level");
        root.SetActive(false);
        LevelController controller = root.AddComponent<LevelController>();
        controller.bgHolder = Child<Transform>(root, "Background");
        controller.board = Child<Transform>(root, "Board");
        controller.gridCamera = Child<GridCamera>(controller.board.gameObject, "GridCamera");
        controller.gridsHolder = Child<Transform>(controller.gridCamera.gameObject, "Grids");
        controller.gridMask = Child<GridMask>(controller.gridCamera.gameObject, "GridMask");
        controller.gridMask.gridCamera = controller.gridCamera;
        controller.gridMask.maskTexture = new Texture2D();
        controller.gridMask.maskMaterial = new Material();
        controller.gridMask.maskedMaterial = new Material();
        controller.gridMask.unmaskedMaterial = new Material();
        controller.gridMask.spineMaskedShader = new Shader();
        controller.gridBorder = Child<GridBorder>(controller.gridCamera.gameObject, "GridBorder");
        controller.gridBorder.gridCamera = controller.gridCamera;
        controller.gridBorder.borderTexture = new Texture2D();
        controller.gridBorder.borderMaterial = new Material();
        controller.gridBorder.borderMaterialDefault = new Material();
        EffectController effects = Root<EffectController>("Effects");
        effects.uiEffectsHolder = Child<SortingLayerHelper>(effects.gameObject, "UIEffects").transform;
        effects.gridEffectsHolder = Child<SortingLayerHelper>(effects.gameObject, "GridEffects").transform;
        Root<AnimCurveManager>("AnimCurveManager").gameObject.SetActive(true);

        LevelTopBar top = Root<LevelTopBar>("TopBar");
        ProgressBar score = Child<ProgressBar>(top.gameObject, "Score");
        SetField(score, "fillImage", Child<Image>(score.gameObject, "Fill"));
        SetField(score, "progressText", Child<Text>(score.gameObject, "Text"));
        SetField(top, "scoreSlider", score);
        SetField(top, "stepLeftLabel", Child<Text>(top.gameObject, "StepLeft"));
        TopBarMovesPanel moves = Child<TopBarMovesPanel>(top.gameObject, "Moves");
        SetField(moves, "onesSpine", Child<SkeletonGraphic>(moves.gameObject, "Ones"));
        SetField(moves, "tensSpine", Child<SkeletonGraphic>(moves.gameObject, "Tens"));
        SetField(top, "movesPanel", moves);
        GameObject targets = Child<RectTransform>(top.gameObject, "Targets").gameObject;
        GameObject[] requires = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            requires[i] = NewRequire(targets, "Require" + i).gameObject;
        }
        SetField(top, "requires", requires);
        top.CoinGraphic = Child<SkeletonGraphic>(top.gameObject, "Coin");
        top.CoinGO = top.CoinGraphic.transform;
        top.LabelCoinCount = Child<Text>(top.gameObject, "CoinCount");
        top.progressIcon = Child<SkeletonGraphic>(top.gameObject, "ProgressIcon");
        controller.topBar = top;

        LevelBottomBar bottom = Root<LevelBottomBar>("BottomBar");
        bottom.PropIntroBox = Child<RectTransform>(bottom.gameObject, "PropIntro").gameObject;
        bottom.PropContent = Child<Text>(bottom.PropIntroBox, "Content");
        bottom.PropMask = Child<RectTransform>(bottom.gameObject, "PropMask").gameObject;
        foreach (PropsType type in new[] { PropsType.Spoon, PropsType.Cross, PropsType.ColorBomb }) {
            LevelBottomBarItem item = Child<LevelBottomBarItem>(bottom.gameObject, type.ToString());
            item.type = type;
            item.lockFrame = Child<RectTransform>(item.gameObject, "Frame").gameObject;
            item.LockedBG = Child<Image>(item.gameObject, "LockedBG");
            item.numBg = Child<RectTransform>(item.gameObject, "NumBg").gameObject;
            item.numText = Child<Text>(item.numBg, "Num");
            item.plusIcon = Child<RectTransform>(item.gameObject, "Plus").gameObject;
            item.daojuImage = Child<Image>(item.gameObject, "Icon");
        }
        controller.bottomBar = bottom;
        controller.settingBar = Root<SettingsBar>("SettingsBar");
        foreach (Component part in new Component[] { effects, top, bottom, controller.settingBar, controller }) {
            part.gameObject.SetActive(true);
        }
    }

    private static T Root<T>(string name) where T : Component {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        return root.AddComponent<T>();
    }

    private static Require NewRequire(GameObject parent, string name) {
        Require require = Child<Require>(parent, name);
        require.icon = Child<Image>(require.gameObject, "Icon");
        require.numText = Child<Text>(require.gameObject, "Num");
        require.completeMark = Child<RectTransform>(require.gameObject, "Complete").gameObject;
        return require;
    }

    private static T LangText<T>(GameObject parent, string name) where T : UITextLanguage {
        T text = Child<Text>(parent, name).gameObject.AddComponent<T>();
        text.checkStartKeys = new string[0];
        return text;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }
}
