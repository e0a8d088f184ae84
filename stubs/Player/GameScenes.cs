// Stand-in for the game's scene files: each scene of the build, in build-index order, with the root scripts it holds; the areas' content and prefabs stand in the files beside it.
using System.Reflection;
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes {
    public static void Declare() {
        EngineLoop.DeclarePrefab("Effects/Path/Path", path => { });
        EngineLoop.DeclarePrefab("CurveTemplate/popupJellyCurve_in", curve => curve.AddComponent<CurveTemplate>());
        EngineLoop.DeclarePrefab("CurveTemplate/popupJellyCurve_out", curve => curve.AddComponent<CurveTemplate>());
        EngineLoop.DeclarePrefab("LoadingAnim", LoadingAnim);
        LevelContent.Declare();
        MapContent.Declare();
        PopupContent.Declare();
        CutsceneContent.Declare();
        EngineLoop.DeclareScene("LauncherLoaderScene", () => {
            Root("LauncherLoader", typeof(LauncherLoader));
            Root("HopHelpshift", typeof(HopHelpshift));
        });
        EngineLoop.DeclareScene("LauncherScene", () => {
            MainCamera();
            Root("Launcher", typeof(Launcher));
            LevelContent.Pools(Root("HopPoolsManager", typeof(HopPoolsManager)));
            Root("PopupPanelManager", typeof(PopupPanelManager));
            UserInfo();
            Root("UIBoxOverlay", typeof(UIBoxOverlay));
            PromptInfo();
            Root("ConnectingServerCanvas", typeof(CanvasGroupFade), typeof(ConnectingServerCanvas));
            MapContent.Cheat(Root("Cheat", typeof(Cheat)));
            LoadingTips();
            Root("Timmer", typeof(Timmer));
            Root("HopVideoAds", typeof(HopVideoAds));
        });
        EngineLoop.DeclareScene("MapScene", () => {
            CutsceneManager(HopEnvController());
            Root("EventCutsceneTrigger", typeof(EventCutsceneTrigger));
            MapContent.MapScene();
        });
        EngineLoop.DeclareScene("LevelScene", LevelContent.LevelScene);
        EngineLoop.DeclareScene("LevelEditorScene", EditorContent.LevelEditorScene);
        EngineLoop.DeclareScene("LoadingScene", () => {
            MainCamera();
            Root("LoadingScene", typeof(LoadingScene));
        });
    }

    // UserInfo's lives, gold and star bars.
    private static void UserInfo() {
        GameObject go = Inactive("UserInfo");
        UserInfo userInfo = go.AddComponent<UserInfo>();
        GameObject heart = Child(go, "Heart", typeof(Button), typeof(UIElementEffect));
        heart.GetComponent<Button>().onClick.AddListener(userInfo.OnHeartPlusClick);
        userInfo.heartView = heart.GetComponent<UIElementEffect>();
        userInfo.heartPlusView = Child(heart, "Plus");
        EnergyPropertyView energy = heart.AddComponent<EnergyPropertyView>();
        energy.text = userInfo.heartNum = Child(heart, "Num", typeof(Text)).GetComponent<Text>();
        energy.coolDown = userInfo.heartCoolDown = Child(heart, "CoolDown", typeof(Text)).GetComponent<Text>();
        energy.fullView = Child(heart, "Full");
        energy.energyIcon = userInfo.energyIcon = Child(heart, "Icon");
        energy.unlimitedIcon = userInfo.unlimitedEnergyIcon = Child(heart, "Unlimited");
        userInfo.energyPropertyView = energy;
        GameObject gold = Child(go, "Gold", typeof(Button), typeof(UIElementEffect));
        gold.GetComponent<Button>().onClick.AddListener(userInfo.OnGoldPlusClick);
        userInfo.goldView = gold.GetComponent<UIElementEffect>();
        userInfo.goldPlusView = Child(gold, "Plus");
        GoldPropertyView goldView = userInfo.goldPropertyView = gold.AddComponent<GoldPropertyView>();
        goldView.text = Child(gold, "Num", typeof(Text)).GetComponent<Text>();
        goldView.icon = Child(gold, "Anim", typeof(SkeletonGraphic)).transform;
        Set(goldView, "_iconUI", userInfo.goldIcon = Child(gold, "Icon", typeof(Image)));
        GameObject star = Child(go, "Star", typeof(UIElementEffect));
        userInfo.starView = star.GetComponent<UIElementEffect>();
        StarPropertyView starView = userInfo.starPropertyView = star.AddComponent<StarPropertyView>();
        starView.text = Child(star, "Num", typeof(Text)).GetComponent<Text>();
        starView.decreaseNumEff = Child(star, "Decrease", typeof(Text)).GetComponent<Text>();
        starView.dereaseAlphaCurve = new AnimationCurve();
        starView.icon = Child(star, "Anim", typeof(SkeletonGraphic)).transform;
        Set(starView, "_iconAnim", starView.icon.GetComponent<SkeletonGraphic>());
        Set(starView, "_iconUI", userInfo.starIcon = Child(star, "Icon", typeof(Image)));
        go.SetActive(true);
    }

    // PromptInfo's message text and the effect it shows with.
    private static void PromptInfo() {
        GameObject go = Inactive("PromptInfo");
        PromptInfo prompt = go.AddComponent<PromptInfo>();
        prompt.effect = go.AddComponent<UIElementEffect>();
        prompt.proText = Child(go, "Text", typeof(Text)).GetComponent<Text>();
        go.SetActive(true);
    }

    // LoadingTips' canvas and progress bar.
    private static void LoadingTips() {
        GameObject go = Inactive("LoadingTips");
        LoadingTips tips = go.AddComponent<LoadingTips>();
        Set(tips, "_uiCanvas", go.AddComponent<Canvas>());
        GameObject bar = Child(go, "ProgressBar", typeof(RectTransform), typeof(ProgressBar));
        Set(bar.GetComponent<ProgressBar>(), "fillImage", Child(bar, "Fill", typeof(Image)).GetComponent<Image>());
        Set(bar.GetComponent<ProgressBar>(), "progressText", Child(bar, "Text", typeof(Text)).GetComponent<Text>());
        Set(tips, "_progressBar", bar.GetComponent<ProgressBar>());
        go.SetActive(true);
    }

    private static void LoadingAnim(GameObject go) {
        LoadingScreenAnim anim = go.AddComponent<LoadingScreenAnim>();
        anim.background = Child(go, "Background", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        anim.MidPic = new SkeletonGraphic[3];
        for (int i = 0; i < anim.MidPic.Length; i++) {
            anim.MidPic[i] = Child(go, "MidPic" + i, typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        }
    }

    // HopEnvController's map camera (which CutsceneManager also holds) and UI canvases (with the cutscenes' black bar and skip button).
    private static MapCamera HopEnvController() {
        GameObject go = Inactive("HopEnvController");
        HopEnvController env = go.AddComponent<HopEnvController>();
        GameObject camera = Child(Child(go, "MapCamera"), "Camera", typeof(Camera), typeof(CameraAdapter));
        camera.tag = "MainCamera";
        env.mapCamera = camera.transform.parent.gameObject.AddComponent<MapCamera>();
        env.mapCamera.camera = camera.GetComponent<Camera>();
        env.uiRoot = Child(go, "UIRoot", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        env.uiOverlayRoot = Child(go, "UIOverlayRoot", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        Child(env.uiOverlayRoot.gameObject, "BlackBar", typeof(RectTransform), typeof(BlackBar));
        GameObject skip = Child(env.uiOverlayRoot.gameObject, "SkipButton", typeof(RectTransform), typeof(Button), typeof(UIElementEffect), typeof(SkipButton));
        skip.GetComponent<Button>().onClick.AddListener(skip.GetComponent<SkipButton>().OnClick);
        go.SetActive(true);
        return env.mapCamera;
    }

    private static void CutsceneManager(MapCamera mapCamera) {
        GameObject go = Inactive("CutsceneManager");
        Set(go.AddComponent<CutsceneManager>(), "_camera", mapCamera);
        go.SetActive(true);
    }

    public static GameObject Inactive(string name) {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // A child whose scripts wake with its (inactive) parent, after the references are set.
    public static GameObject Child(GameObject parent, string name, params System.Type[] scripts) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (System.Type script in scripts) {
            go.AddComponent(script);
        }
        return go;
    }

    // A field of the target's script or of a script it derives from.
    public static void Set(object target, string field, object value) {
        System.Type type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) {
            type = type.BaseType;
        }
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static GameObject Root(string name, params System.Type[] scripts) {
        return new GameObject(name, scripts);
    }

    public static GameObject MainCamera(params System.Type[] scripts) {
        GameObject camera = Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        foreach (System.Type script in scripts) {
            camera.AddComponent(script);
        }
        return camera;
    }
}
