// Stand-in for the cutscene and map-tutorial prefab files: the cutscenes that the configs and the code name, the tutorials, and the boxes that cutscenes open.
using CinemaDirector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static GameScenes;

public static class CutsceneContent {
    public static void Declare() {
        foreach (string task in new[] { "GardenSofa", "GardenLamp", "BedroomCleanWishtree", "EntranceMeettheNeighbors", "BedroomTakeanap" }) {
            EngineLoop.DeclarePrefab("Assets/Art/AbResources/Cutscence/Garden/Build_" + task + ".prefab", go => Sound(go, "Hammering", 0f));
            EngineLoop.DeclarePrefab("Assets/Art/AbResources/Cutscence/Garden/Done_" + task + ".prefab", go => Done(go, task));
        }
        EngineLoop.DeclarePrefab("Cutscenes/Event_GardenDone", GardenDone);
        EngineLoop.DeclarePrefab("Cutscenes/Click_Sofa", go => Sound(go, "Sofa", 0.2f));
        EngineLoop.DeclarePrefab("Cutscenes/EnterMap_Welcome", go => Sound(go, "Welcome", 0.2f));
        EngineLoop.DeclarePrefab("Cutscenes/LevelWin_Cheer", go => Sound(go, "Cheer", 0.2f));
        EngineLoop.DeclarePrefab("Cutscenes/LevelFailed_Sigh", go => Sound(go, "Sigh", 0.2f));
        EngineLoop.DeclarePrefab("Cutscenes/Story", Story);
        EngineLoop.DeclarePrefab("Cutscenes/Mail_GardenDone", MailGardenDone);
        EngineLoop.DeclarePrefab("Cutscenes/Activity_Bird", go => CameraMove(go, new Vector3(0, 0, -10)));
        EngineLoop.DeclarePrefab("Cutscenes/Activity_Bird_End", go => Item<HopBonusAwardEvent>(go, "BonusAward", 0.5f));
        foreach (BirdType bird in new[] { BirdType.GraySparrow, BirdType.BlueSparrow, BirdType.YellowSparrow }) {
            EngineLoop.DeclarePrefab("Cutscenes/Activity_Bird_" + bird, go => CameraMove(go, new Vector3(5, 0, -10)));
        }
        EngineLoop.DeclarePrefab("Tutorials/1.Mail", Tutorial);
        EngineLoop.DeclarePrefab("Popup/RoomCompeleteBox", RoomCompeleteBox);
        EngineLoop.DeclarePrefab("Popup/GameBonusBox", GameBonusBox);
    }

    private static T Item<T>(GameObject cutscene, string name, float firetime) where T : TimelineItem {
        if (cutscene.GetComponent<Cutscene>() == null) {
            cutscene.AddComponent<Cutscene>();
        }
        T item = Child(cutscene, name).AddComponent<T>();
        item.Firetime = firetime;
        return item;
    }

    private static void Sound(GameObject cutscene, string sound, float firetime) {
        Item<SoundManagerPlaySound>(cutscene, "Sound", firetime).name = sound;
    }

    private static void CameraMove(GameObject cutscene, Vector3 position) {
        CameraMoveToTarget move = Item<CameraMoveToTarget>(cutscene, "Camera", 0f);
        move.Duration = 0.5f;
        move.CameraLocalPos = position;
    }

    // A task's end: the completion sound; the wishing tree's task also has the map show the tree.
    private static void Done(GameObject cutscene, string task) {
        Sound(cutscene, "TaskComplete", 0.05f);
        if (task == "BedroomCleanWishtree") {
            Item<SendCutSceneEvent>(cutscene, "RefreshWishingTree", 0.3f).sendEvent = CutSceneSendEvent.CutSceneEvent_RefreshWishingTree;
        }
    }

    // The last Garden task's event: the white flash and the room-complete box.
    private static void GardenDone(GameObject go) {
        RoomCompleteShare share = Item<RoomCompleteShare>(go, "RoomComplete", 0.5f);
        Set(share, "areaNameKey", "area.Garden");
        Set(share, "_whiteScreenFadeCurve", new AnimationCurve());
    }

    // The story: C1's thought bubble, then the letter with its skeleton, which the map's Letter plays with its subtitle.
    // The bubble's actor is the map's C1, bound as the story is first loaded on the map.
    private static void Story(GameObject go) {
        CharacterTrackGroup c1 = Child(go, "C1").AddComponent<CharacterTrackGroup>();
        c1.Actor = MapManager.Current.Charactors["C1"].transform;
        ImageBubbleEvent bubble = Item<ImageBubbleEvent>(c1.gameObject, "Bubble", 0.2f);
        Set(bubble, "contents", new[] { "Letter" });
        Item<CloseBubbleEvent>(c1.gameObject, "CloseBubble", 1f);
        LetterEvent letter = Item<LetterEvent>(go, "Letter", 1.2f);
        letter.spine = Child(letter.gameObject, "Spine").AddComponent<SkeletonAnimation>();
        letter.spine.timeScale = 0.2f;
        letter.spine.gameObject.SetActive(false);
    }

    // The local mail that the Garden's completion sends, then the mail tutorial.
    private static void MailGardenDone(GameObject go) {
        NewLocalMailEvent mail = Item<NewLocalMailEvent>(go, "Mail", 0.2f);
        mail.localMailID = "mail_garden";
        mail.StayTime = 1f;
        Item<TutorialEvent>(go, "Tutorial", 0.5f).tutorialID = "1.Mail";
    }

    // The mail tutorial: a dialog over the map and an arrow at the map's mail entry, finished by a tap on the entry's button.
    private static void Tutorial(GameObject go) {
        go.AddComponent<RectTransform>();
        UITextLanguage dialog = Child(go, global::Tutorial.DialogView, typeof(RectTransform), typeof(Text)).AddComponent<UITextLanguage>();
        dialog.checkStartKeys = new string[0];
        dialog.langKey = "tutorial.mail";
        Child(go, global::Tutorial.ArrowImage, typeof(RectTransform), typeof(Image));
        Tutorial tutorial = go.AddComponent<Tutorial>();
        Set(tutorial, "_targetPath", string.Empty);
        Set(tutorial, "_unvisibleTargetPaths", new string[0]);
        Set(tutorial, "_clickTargetPath", "MapButtonEntry/MailBox/Content");
        Set(tutorial, "_arrowPostionObjPath", "MapButtonEntry/MailBox");
    }

    private static void RoomCompeleteBox(GameObject go) {
        go.AddComponent<RectTransform>();
        go.AddComponent<Animator>();
        RoomCompeleteBox box = go.AddComponent<RoomCompeleteBox>();
        box.share = Child(go, "Share", typeof(RectTransform), typeof(Button));
        box.share.GetComponent<Button>().onClick.AddListener(box.OnShare);
        box.close = Child(go, "Close", typeof(RectTransform), typeof(Button));
        box.close.GetComponent<Button>().onClick.AddListener(box.OnClose);
        box.screenShotImg = Child(go, "ScreenShot", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
        box._charactor = Child(go, "Charactor", typeof(RectTransform)).GetComponent<RectTransform>();
    }

    private static void GameBonusBox(GameObject go) {
        go.AddComponent<RectTransform>();
        GameBonusBox box = go.AddComponent<GameBonusBox>();
        Child(go, "Enter", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(box.ConfirmEnter);
        Child(go, "Close", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(box.Close);
    }
}
