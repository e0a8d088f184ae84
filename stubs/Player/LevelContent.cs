// Stand-in for the level's scene and prefab files: LevelScene's content, the prefabs a level loads and the level's popups.
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static GameScenes;

public static class LevelContent {
    public static void Declare() {
        Popups();
        EngineLoop.DeclarePrefab("Tutorial/tutoBtn", TutorialOverlay);
        // Unity's Texture2D has no parameterless constructor, unlike the one called here; in Unity
        // a texture needs at least a width and a height.
        EngineLoop.DeclarePrefab("Tutorial/tuto_switch_2", picture => picture.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(), new Rect(0, 0, 1, 1), Vector2.zero));
        EngineLoop.DeclarePrefab("Level/Grid/Grid", grid => {
            grid.AddComponent<BoxCollider2D>();
            grid.AddComponent<TouchSimulator>();
            grid.AddComponent<Grid>();
        });
        foreach (string spine in new[] { "Level/Elements/SpineBrick", "Level/Grid/SpineSelect", "Level/Grid/SpineCombo", "Level/Obstacles/Pretzel", "Effects/Spine/Bomb/SpineZhaSquare",
                "Effects/Spine/Bomb/SpineZhaShizi", "Effects/Spine/SpecialEffect/ColorBomb_ColorBomb", "Effects/Spine/SpecialEffect/ColorBomb_zha", "Effects/Spine/SpecialEffect/ColorBomb_yuansu" }) {
            EngineLoop.DeclarePrefab(spine, go => {
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SkeletonAnimation>();
            });
        }
        EngineLoop.DeclarePrefab("Effects/Spine/SpecialEffect/SpineColorLaser", laser => laser.AddComponent<QuabeRex.Effects.SpineColorLaser>());
        // A striped or square bomb: six cells the bomb's shape lights, sparkles to light them with.
        EngineLoop.DeclarePrefab("Level/Elements/SpineNewBomb", bomb => {
            bomb.AddComponent<MeshRenderer>();
            bomb.AddComponent<SkeletonAnimation>();
            for (int i = 0; i < 6; i++) {
                Child(Child(bomb, "Cell" + i), "Sparkle");
            }
        });
        foreach (string curve in new[] { "ItemFlyCurve1", "ItemFlyCurve2", "CollectionFlyCurve", "CollectionFlyCurve1", "ThrowFlyCurve", "starFlyCurve", "Plus5FlyCurve",
                "GoldFlyCurve", "GoldFlyCurve1", "PopcornFlyCurve", "MusicBalloonFlyCurve", "ChandelierFlyCurve", "CandlelabraCurue" }) {
            EngineLoop.DeclarePrefab("Popup/" + curve, go => go.AddComponent<AnimCurveTemplate>());
        }
        foreach (string curve in new[] { "YunSlideDown", "YunSlideUp" }) {
            EngineLoop.DeclarePrefab("CurveTemplate/" + curve, go => go.AddComponent<CurveTemplate>());
        }
        foreach (string effect in new[] { "Particle/bomb/bomb", "Particle/bomb_still/bomb_lead", "Particle/item_highlight/item_highlight", "Particle/number/fly_number",
                "Particle/number/arrived_number", "Particle/Gold/Gold_arrived", "Particle/Gold/Star_flying_y", "Particle/Gold/Gold_flying_y", "Spine/Gold2",
                "Particle/explode_striped_hop/zha_shu", "Particle/explode_striped_hop/zha_heng", "Particle/explode_striped_hop/zha_shizi", "Particle/explode_striped_hop/zha_5x5_z",
                "Particle/explode_striped/brick1_northEast", "Particle/explode_striped/brick1_northWest", "Particle/move_combination/move_combination_1",
                "Particle/progressUI/progress_flying_hua", "Particle/progressUI/progress_hua", "Particle/brick_change/brick_move", "Particle/brick_change/brick_move_0", "Particle/Pretzel/pretzel_break" }) {
            EngineLoop.DeclarePrefab("Effects/" + effect, go => { });
        }
        foreach (string effect in new[] { "ColorBomb_ColorBomb_1_a", "ColorBomb_ColorBomb_1_b", "ColorBomb_ColorBomb_2", "ColorBomb_yuansu_1_a", "ColorBomb_yuansu_1_b", "ColorBomb_yuansu_2",
                "ColorBomb_yuansu_3", "ColorBomb_yuansu_4", "ColorBomb_zhadan_1_a", "ColorBomb_zhadan_1_b", "ColorBomb_zhadan_4" }) {
            EngineLoop.DeclarePrefab("Effects/Particle/Color_ColorBomb_hop/" + effect, go => { });
        }
        for (int color = 1; color <= 6; color++) {
            foreach (string effect in new[] { "brick_eliminate/brick{0}_eliminate", "explode_square/brick{0}_square", "explode_striped/brick{0}_horizontal", "explode_striped/brick{0}_vertical" }) {
                EngineLoop.DeclarePrefab("Effects/Particle/" + string.Format(effect, color), go => { });
            }
        }
        foreach (string color in new[] { "red", "orange", "yellow", "green", "blue", "purple" }) {
            EngineLoop.DeclarePrefab("Effects/Particle/" + color + "_score/" + color + "_score", ScorePopup);
        }
    }

    // The tutorial overlay that TutorLayer shows a step in: the NPC and its text, the panels, the mask, the arrow and the hand.
    private static void TutorialOverlay(GameObject go) {
        tutoBtn view = go.AddComponent<tutoBtn>();
        view.TitleObject = LangText<UITextLanguage>(go, "Title");
        view.npcViews = new[] { new NPCView { npc = Child(go, "Npc"), text = LangText<UITextLanguage>(go, "NpcText") } };
        view.BottomPanel = Child(go, "BottomPanel", typeof(RectTransform), typeof(PopupPanel));
        view.CenterPanel = Child(go, "CenterPanel", typeof(RectTransform), typeof(PopupPanel));
        view.MaskLayer = Child(go, "MaskLayer", typeof(RectTransform));
        TutorMaskHelper mask = view.MaskLayer.AddComponent<TutorMaskHelper>();
        mask.maskedMain = Child(view.MaskLayer, "Dim", typeof(Image)).GetComponent<Image>();
        mask.maskHolder = Child(view.MaskLayer, "Lifted").transform;
        view.Arrow = Child(go, "Arrow");
        Child(view.Arrow, "Icon", typeof(RectTransform), typeof(Image));
        view.ActiveLayer = Child(go, "ActiveLayer");
        view.Hand = Child(go, "Hand", typeof(SpriteRenderer));
        view.SourceImge = Child(go, "Picture", typeof(Image));
        view.OverBox = Child(go, "OverBox");
        view._continueText = LangText<UITextLanguage>(go, "Continue", "TapContinue").GetComponent<Text>();
        view._debugCurrentMaxLv = Child(go, "MaxLevel", typeof(Text)).GetComponent<Text>();
        view._debugCurrentMaxLv.gameObject.SetActive(false);
    }

    // An element's score: the number and the three strengths of its glow.
    private static void ScorePopup(GameObject score) {
        score.AddComponent<iTweenEvent>();
        Child(Child(score, "Score + ..."), "Score", typeof(TextMesh));
        foreach (string power in new[] { "Power_mini", "Power_med", "Power_high" }) {
            Child(score, power).SetActive(false);
        }
    }

    public static void LevelScene() {
        MainCamera(typeof(CameraAdapter)).GetComponent<Camera>().orthographic = true;
        GameObject ui = Root("UI", typeof(RectTransform), typeof(Canvas));
        GameObject curves = Inactive("AnimCurveManager");
        curves.AddComponent<AnimCurveManager>();
        GameObject effectsGo = Inactive("Effects");
        EffectController effects = effectsGo.AddComponent<EffectController>();
        effects.uiEffectsHolder = Child(effectsGo, "UIEffects", typeof(SortingLayerHelper)).transform;
        effects.gridEffectsHolder = Child(effectsGo, "GridEffects", typeof(SortingLayerHelper)).transform;
        LevelTopBar top = TopBar(ui);
        LevelBottomBar bottom = BottomBar(ui);
        GameObject settingsGo = Child(ui, "SettingsBar");
        settingsGo.SetActive(false);
        SettingsBar settings = settingsGo.AddComponent<SettingsBar>();

        GameObject level = Inactive("Level");
        LevelController controller = level.AddComponent<LevelController>();
        controller.bgHolder = Child(level, "Background").transform;
        controller.board = Child(level, "Board").transform;
        controller.gridCamera = Child(controller.board.gameObject, "GridCamera").AddComponent<GridCamera>();
        controller.gridsHolder = Child(controller.gridCamera.gameObject, "Grids").transform;
        GridMask mask = controller.gridMask = Child(controller.gridCamera.gameObject, "GridMask").AddComponent<GridMask>();
        mask.gridCamera = controller.gridCamera;
        // Unity gives Material no parameterless constructor, since it takes a Shader or another
        // Material to copy. Unity's Shader has no public constructor either, and scripts get
        // shaders from Shader.Find. The mask's texture, materials and shader here are made bare
        // instead.
        mask.maskTexture = new Texture2D();
        mask.maskMaterial = new Material();
        mask.maskedMaterial = new Material();
        mask.unmaskedMaterial = new Material();
        mask.spineMaskedShader = new Shader();
        GridBorder border = controller.gridBorder = Child(controller.gridCamera.gameObject, "GridBorder").AddComponent<GridBorder>();
        border.gridCamera = controller.gridCamera;
        border.borderTexture = new Texture2D();
        border.borderMaterial = new Material();
        border.borderMaterialDefault = new Material();
        controller.topBar = top;
        controller.bottomBar = bottom;
        controller.settingBar = settings;
        foreach (GameObject go in new[] { curves, effectsGo, top.gameObject, bottom.gameObject, settingsGo, level }) {
            go.SetActive(true);
        }
    }

    // LevelTopBar: the score bar, the moves left, three target slots and the coins won.
    private static LevelTopBar TopBar(GameObject ui) {
        GameObject go = Child(ui, "TopBar");
        go.SetActive(false);
        LevelTopBar top = go.AddComponent<LevelTopBar>();
        ProgressBar score = Child(go, "Score", typeof(ProgressBar)).GetComponent<ProgressBar>();
        Set(score, "fillImage", Child(score.gameObject, "Fill", typeof(Image)).GetComponent<Image>());
        Set(score, "progressText", Child(score.gameObject, "Text", typeof(Text)).GetComponent<Text>());
        Set(top, "scoreSlider", score);
        Set(top, "stepLeftLabel", Child(go, "StepLeft", typeof(Text)).GetComponent<Text>());
        TopBarMovesPanel moves = Child(go, "Moves", typeof(TopBarMovesPanel)).GetComponent<TopBarMovesPanel>();
        Set(moves, "onesSpine", Child(moves.gameObject, "Ones", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>());
        Set(moves, "tensSpine", Child(moves.gameObject, "Tens", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>());
        Set(top, "movesPanel", moves);
        GameObject targets = Child(go, "Targets", typeof(RectTransform));
        Set(top, "requires", new[] { NewRequire(targets, "Require0").gameObject, NewRequire(targets, "Require1").gameObject, NewRequire(targets, "Require2").gameObject });
        top.CoinGraphic = Child(go, "Coin", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        top.CoinGO = top.CoinGraphic.transform;
        top.LabelCoinCount = Child(top.CoinGraphic.gameObject, "CoinCount", typeof(Text)).GetComponent<Text>();
        top.progressIcon = Child(go, "ProgressIcon", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        return top;
    }

    // LevelBottomBar: the prop intro and one button for each in-level booster.
    private static LevelBottomBar BottomBar(GameObject ui) {
        GameObject go = Child(ui, "BottomBar");
        go.SetActive(false);
        LevelBottomBar bottom = go.AddComponent<LevelBottomBar>();
        bottom.PropIntroBox = Child(go, "PropIntro", typeof(RectTransform));
        bottom.PropContent = Child(bottom.PropIntroBox, "Content", typeof(Text)).GetComponent<Text>();
        bottom.PropMask = Child(go, "PropMask", typeof(RectTransform));
        foreach (PropsType type in new[] { PropsType.Spoon, PropsType.Cross, PropsType.ColorBomb }) {
            GameObject itemGo = Child(go, type.ToString(), typeof(Button));
            LevelBottomBarItem item = itemGo.AddComponent<LevelBottomBarItem>();
            item.type = type;
            item.lockFrame = Child(itemGo, "Frame", typeof(RectTransform));
            item.LockedBG = Child(itemGo, "LockedBG", typeof(Image)).GetComponent<Image>();
            item.numBg = Child(itemGo, "NumBg", typeof(RectTransform));
            item.numText = Child(item.numBg, "Num", typeof(Text)).GetComponent<Text>();
            item.plusIcon = Child(itemGo, "Plus", typeof(RectTransform));
            item.daojuImage = Child(itemGo, "Icon", typeof(Image)).GetComponent<Image>();
            itemGo.GetComponent<Button>().onClick.AddListener(item.OnCliked);
            itemGo.SetActive(type == PropsType.Spoon);
        }
        return bottom;
    }

    private static Require NewRequire(GameObject parent, string name) {
        Require require = Child(parent, name, typeof(RectTransform)).AddComponent<Require>();
        require.icon = Child(require.gameObject, "Icon", typeof(Image)).GetComponent<Image>();
        require.numText = Child(require.gameObject, "Num", typeof(Text)).GetComponent<Text>();
        require.completeMark = Child(require.gameObject, "Complete", typeof(RectTransform));
        return require;
    }

    private static T LangText<T>(GameObject parent, string name, string langKey = null) where T : UITextLanguage {
        T text = Child(parent, name, typeof(Text)).AddComponent<T>();
        text.checkStartKeys = new string[0];
        text.langKey = langKey;
        return text;
    }

    private static Button NewButton(GameObject parent, string name, UnityEngine.Events.UnityAction handler) {
        Button button = Child(parent, name, typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // The level's popups that PopupPanelManager loads.
    private static void Popups() {
        EngineLoop.DeclarePrefab("Popup/Startbox", box => {
            LevelStart start = box.AddComponent<LevelStart>();
            start.levelTitle = LangText<UITextLanguage>(box, "LevelTitle", "level.title");
            start.bonusLevelTitle = LangText<UITextLanguage>(box, "BonusLevelTitle", "level.bonusTitle");
            start.buttonPlay = NewButton(box, "ButtonPlay", start.OnPlay);
            start.buttonRetry = NewButton(box, "ButtonRetry", start.OnPlay);
            NewButton(box, "Close", start.OnClose);
            start.props = new Prop[3];
            for (int i = 0; i < 3; i++) {
                Prop prop = start.props[i] = Child(box, "Prop" + i, typeof(Button)).AddComponent<Prop>();
                prop.GetComponent<Button>().onClick.AddListener(prop.OnClick);
                Set(prop, "lockedView", Child(prop.gameObject, "lockedView", typeof(RectTransform)));
                GameObject unlocked = Child(prop.gameObject, "unlockedView", typeof(RectTransform));
                Set(prop, "unlockedView", unlocked);
                foreach (string view in new[] { "selectedView", "numView", "addView" }) {
                    Set(prop, view, Child(unlocked, view, typeof(RectTransform)));
                }
                Set(prop, "numLabel", Child(unlocked.transform.Find("numView").gameObject, "numLabel", typeof(Text)).GetComponent<Text>());
                Set(prop, "itemRender", Child(unlocked, "itemRender", typeof(Image)).GetComponent<Image>());
            }
            start.ItemCollections = new[] { NewRequire(box, "Require0"), NewRequire(box, "Require1"), NewRequire(box, "Require2") };
        });
        EngineLoop.DeclarePrefab("Popup/LevelRequirePreview", box => {
            box.AddComponent<LevelRequirePreview>().Requires = new[] { NewRequire(box, "Require0"), NewRequire(box, "Require1"), NewRequire(box, "Require2") };
        });
        EngineLoop.DeclarePrefab("Popup/Add5", box => {
            AddFiveStep add = box.AddComponent<AddFiveStep>();
            add.mainContent = Child(box, "Main", typeof(RectTransform)).transform;
            add.moneyCostLabel = Child(box, "Cost", typeof(Text)).GetComponent<Text>();
            add.LabelCountdown = Child(box, "Countdown", typeof(Text)).GetComponent<Text>();
            add.Requires = new[] { NewRequire(box, "Require0"), NewRequire(box, "Require1"), NewRequire(box, "Require2") };
            add.Add5Info = Child(box, "Add5Info", typeof(RectTransform));
            GameObject content = Child(Child(add.Add5Info, "AwardItem", typeof(RectTransform)), "Content", typeof(RectTransform));
            Child(content, "Image", typeof(Image));
            Child(content, "num", typeof(Text));
            Child(add.Add5Info, "PlusText", typeof(RectTransform));
            add.Add5Icon = Child(box, "Add5Icon", typeof(RectTransform));
            Child(add.Add5Icon, "Num", typeof(Text));
            add.CatSpine = Child(box, "Cat", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            NewButton(box, "Buy", add.OnAdd5Moves);
            GameObject ads = Child(box, "Ads", typeof(Button));
            AdsButtonColdDownAdd5 adsButton = ads.AddComponent<AdsButtonColdDownAdd5>();
            Set(adsButton, "_coldDownText", Child(ads, "ColdDown", typeof(Text)).GetComponent<Text>());
            Set(adsButton, "_text", Child(ads, "Text", typeof(Text)));
            NewButton(box, "Close", add.OnClose);
        });
        EngineLoop.DeclarePrefab("Popup/LevelFailPropBuyBox", box => {
            MorePropBuyPanel buy = box.AddComponent<MorePropBuyPanel>();
            buy.titleText = LangText<UITextLanguagePropNameBuyTry>(box, "Title");
            buy.desText = LangText<UITextLanguagePropDes>(box, "Description");
            buy.numText = Child(box, "Num", typeof(Text)).GetComponent<Text>();
            buy.buttonText = Child(box, "Price", typeof(Text)).GetComponent<Text>();
            buy.buyName = LangText<UITextLanguagePropNameBuy>(box, "BuyName");
            buy.icon = Child(box, "Icon", typeof(Image)).GetComponent<Image>();
            NewButton(box, "Buy", buy.OnBuyItem);
            NewButton(box, "Close", buy.OnClose);
        });
        EngineLoop.DeclarePrefab("Popup/QuitConfirm", box => {
            LevelQuit quit = box.AddComponent<LevelQuit>();
            NewButton(box, "Continue", quit.OnContinueClick);
            NewButton(box, "Quit", quit.OnQuitClick);
        });
        EngineLoop.DeclarePrefab("Popup/PropBuyBox", box => {
            PropBuyBox buy = box.AddComponent<PropBuyBox>();
            buy.titleText = LangText<UITextLanguagePropName>(box, "Title");
            buy.desText = LangText<UITextLanguagePropDes>(box, "Description");
            buy.numText = Child(box, "Num", typeof(Text)).GetComponent<Text>();
            buy.buttonText = Child(box, "Price", typeof(Text)).GetComponent<Text>();
            buy.buyName = LangText<UITextLanguagePropNameBuy>(box, "BuyName");
            buy.icon = Child(box, "Icon", typeof(Image)).GetComponent<Image>();
            NewButton(box, "Buy", buy.OnBuyItem);
            NewButton(box, "Close", buy.OnClose);
        });
        EngineLoop.DeclarePrefab("Popup/PropClaimBox", box => {
            PropClaimBox claim = box.AddComponent<PropClaimBox>();
            claim.titleText = LangText<UITextLanguagePropName>(box, "Title");
            claim.desText = LangText<UITextLanguagePropDes>(box, "Description");
            claim.numText = Child(box, "Num", typeof(Text)).GetComponent<Text>();
            claim.icon = Child(box, "Icon", typeof(Image)).GetComponent<Image>();
            NewButton(box, "Claim", claim.OnClaim);
            NewButton(box, "Close", claim.OnClose);
        });
        EngineLoop.DeclarePrefab("Popup/StarAwards", box => {
            UILevelReward reward = box.AddComponent<UILevelReward>();
            reward.LabelCoinReward = Child(Child(box, "Coins", typeof(RectTransform)), "Label", typeof(Text)).GetComponent<Text>();
            reward.starAwardSpine1 = Child(box, "StarAward", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            reward.starAwardSpine2 = Child(box, "BonusAward", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            // The award skeletons' "reward_in" shows the coins won at its event.
            SkeletonDataAsset award = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // A SkeletonDataAsset made by CreateInstance has no skeleton JSON, so in spine-unity
            // GetSkeletonData gives null, and logs an error when quiet is false. Here it gives
            // data whose Animations list takes the added clip. Spine's Animation constructor takes
            // a name, a list of timelines and a duration, and keeps its events in an event
            // timeline, not as an event passed straight in as here.
            award.GetSkeletonData(false).Animations.Add(new Spine.Animation("reward_in", 1f, new Spine.Event(0.5f, new Spine.EventData("coins"))));
            reward.starAwardSpine1.skeletonDataAsset = reward.starAwardSpine2.skeletonDataAsset = award;
            reward.continueWord = LangText<UITextLanguage>(box, "Continue", "TapContinue").GetComponent<Text>();
            reward.starFlySpine = Child(box, "StarFly", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
            reward.starFlyCtlPoint1 = Child(box, "Ctl1").transform;
            reward.starFlyCtlPoint2 = Child(box, "Ctl2").transform;
            reward.flyStarObj = Child(box, "FlyStar");
            GameObject ads = Child(box, "DoubleCoins", typeof(RectTransform), typeof(Button), typeof(CanvasGroupFade));
            Set(reward, "_adsButton", ads.AddComponent<AdsButtonColdDownDoubleLevelWinCoins>());
        });
        EngineLoop.DeclarePrefab("Popup/congratulation", tip => {
            tip.AddComponent<CongratulationTip>().mainContent = Child(tip, "Main", typeof(RectTransform)).transform;
        });
        EngineLoop.DeclarePrefab("Popup/CommingSoon", box => {
            NewButton(box, "Close", box.AddComponent<CommingSoon>().OnClose);
        });
    }

    // HopPoolsManager's pool configs in LauncherScene.
    public static void Pools(GameObject manager) {
        manager.GetComponent<HopPoolsManager>().configs = new[] {
            Pool("Level/Elements/SpineBrick", PoolGroup.Default, 40),
            Pool("Level/Grid/SpineSelect", PoolGroup.Default, 1),
            Pool("Level/Obstacles/Pretzel", PoolGroup.Pretzel, 12),
            Pool("Effects/Particle/Pretzel/pretzel_break", PoolGroup.Pretzel, 4),
        };
    }

    private static GameObjectPoolManager.PoolObjConfig Pool(string path, PoolGroup group, int count) {
        return new GameObjectPoolManager.PoolObjConfig { path = path, place = PoolPlace.Level, group = group, countConfig = count };
    }
}
