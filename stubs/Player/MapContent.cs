// Stand-in for the map's scene and prefab files: MapScene's panels, the home's content and the prefabs the map loads.
using System.Collections.Generic;
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameScenes;

public static class MapContent {
    public static void Declare() {
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Default/HopEnv.prefab", HopEnv);
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Charactors.prefab", Charactors);
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Areas/Garden/Garden.prefab", Garden);
        foreach (BirdType type in System.Enum.GetValues(typeof(BirdType))) {
            EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Default/MapBird_" + type + ".prefab", bird => bird.AddComponent<MapBird>());
        }
        EngineLoop.DeclarePrefab("Assets/Art/AbResources/HopEnv/Default/MapButterfly.prefab", butterfly => butterfly.AddComponent<MapButterfly>());
        foreach (string curve in new[] { "window2_in", "window2_out", "Dialog_in", "Dialog_out", "Sidai_flying" }) {
            EngineLoop.DeclarePrefab("CurveTemplate/" + curve, go => go.AddComponent<CurveTemplate>());
        }
        foreach (string entry in new[] { "DailyBonus", "MailBox" }) {
            EngineLoop.DeclarePrefab("MapUIEntryButton/" + entry, go => Ui(go, typeof(Button)));
        }
        EngineLoop.DeclarePrefab("UIRewardAnimation/Gift", Gift);
        EngineLoop.DeclarePrefab("CharacterInfoHead/CharacterHeadIcons", go => go.AddComponent<CharacterHeadIconCollection>());
        EngineLoop.DeclarePrefab("Bubbles/SpeechBubble", SpeechBubble);
        EngineLoop.DeclarePrefab("Bubbles/ImaginationBubble", ImaginationBubble);
        EngineLoop.DeclarePrefab("Bubbles/NoticeBubble", NoticeBubble);
        EngineLoop.DeclarePrefab("Effects/Particle/Gold/Gold_arrived", particle => { });
        EngineLoop.DeclarePrefab("Popup/AddStarBox", AddStarBox);
        EngineLoop.DeclarePrefab("Popup/TaskUpdateUI", TaskUpdateUI);
        EngineLoop.DeclarePrefab("Popup/TimeSpeedUpBox", TimeSpeedUpBox);
        EngineLoop.DeclarePrefab("Popup/CharacterInfoBox", CharacterInfoBox);
        EngineLoop.DeclarePrefab("Popup/InputNameBox", InputNameBox);
    }

    // MapScene's panels under HopEnvController's (still inactive) UI roots, and the map tutorials' manager.
    public static void MapScene() {
        HopEnvController env = Object.FindObjectOfType<HopEnvController>();
        GameObject ui = env.uiRoot.gameObject;
        MapUINormal(ui);
        MapUIInfo(ui);
        MapUIEditer(ui);
        SkinCustomizePanel(ui);
        MapUIVisit(ui);
        MapButtonEntries(ui);
        GameObject progress = Child(ui, "EditorPressProgress", typeof(RectTransform));
        progress.AddComponent<EditorPressProgress>().bar = Image(progress, "Bar");
        Letter(env.uiOverlayRoot.gameObject);
        GameObject tutorials = Inactive("TutorialManager");
        TutorialManager manager = tutorials.AddComponent<TutorialManager>();
        manager.tutorialIdsHolder = Child(tutorials, "TutorialIds");
        manager.tutorialTriggersHolder = Child(tutorials, "TutorialTriggers");
        TutorialId mailTutorial = Child(manager.tutorialIdsHolder, "1.Mail").AddComponent<TutorialId>();
        mailTutorial.completeEventInfo.eventType = TutorialManagerTiggerEventType.TutorialFinishd;
        mailTutorial.completeEventInfo.stringParam = "1.Mail";
        tutorials.SetActive(true);
    }

    // The cheat panel's content in LauncherScene.
    public static void Cheat(GameObject cheat) {
        global::Cheat script = cheat.GetComponent<global::Cheat>();
        script.content = Child(cheat, "Content", typeof(RectTransform));
        Button(script.content, "CheatButton", script.OnButtonCheatClick);
        Button(script.content, "LevelEditorButton", script.OnButtonLevelEditorClick);
        Button(script.content, "InfoButton", script.ChangeInfoActive);
        script.infoView = Child(script.content, "InfoView", typeof(RectTransform));
        script.info = Text(script.infoView, "Info");
    }

    // The map's main panel: next level, play (or bonus play), home, setting and editor buttons.
    private static void MapUINormal(GameObject ui) {
        GameObject go = Child(ui, "MapUINormal", typeof(RectTransform));
        MapUINormal normal = go.AddComponent<MapUINormal>();
        normal.hopEnvStatus = HopEnvStatus.Normal;
        normal.ButtonPlay = Button(go, "ButtonPlay", normal.OnPlayClick, typeof(UIElementEffect)).gameObject;
        normal.levelNum = Text(normal.ButtonPlay, "LevelNum");
        normal.ButtonPlayBonus = Button(go, "ButtonPlayBonus", normal.OnPlayClick, typeof(UIElementEffect)).gameObject;
        Button(go, "ButtonHome", normal.OnHomeClick, typeof(UIElementEffect));
        Button setting = Button(go, "ButtonSetting", normal.OnSettingClick, typeof(UIElementEffect));
        normal.newMessageAnim = Ui(Child(setting.gameObject, "NewMessage"), typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        Button(go, "ButtonEditor", normal.OnEditorClick, typeof(UIElementEffect));
    }

    // The home screen: tabs for tasks (with the star gift bar), neighbours and characters, and a back button.
    private static void MapUIInfo(GameObject ui) {
        GameObject go = Child(ui, "MapUIInfo", typeof(RectTransform));
        MapUIInfo info = go.AddComponent<MapUIInfo>();
        ToggleGroup group = go.AddComponent<ToggleGroup>();
        MapUIBase[] panels = { MapUITask(go), MapUISocial(go), MapUICharacterInfo(go) };
        info.mapUIs = panels;
        info.toggles = new Toggle[panels.Length];
        for (int i = 0; i < panels.Length; i++) {
            GameObject tab = Ui(Child(go, panels[i].name + "Toggle"), typeof(Toggle), typeof(UIElementEffect));
            Toggle toggle = info.toggles[i] = tab.GetComponent<Toggle>();
            toggle.graphic = Image(tab, "On");
            toggle.group = group;
            toggle.onValueChanged.AddListener(info.OnButtonsValueChange);
        }
        info.backButton = Button(go, "Back", info.OnBackClick, typeof(UIElementEffect)).GetComponent<UIElementEffect>();
        Set(info, "_uiEventBlocker", Ui(Child(go, "Blocker"), typeof(Hitbox)).GetComponent<Hitbox>());
    }

    private static MapUITask MapUITask(GameObject info) {
        GameObject go = Child(info, "MapUITask", typeof(RectTransform));
        MapUITask task = go.AddComponent<MapUITask>();
        task.hopEnvStatus = HopEnvStatus.Task;
        GameObject template = Ui(Child(go, "Item"), typeof(Button));
        Image(template, "Icon");
        Text(template, "Star");
        Label(template, "Name", "task.name.");
        Set(task, "_itemsHolder", Child(go, "Items", typeof(RectTransform)).transform);
        Set(task, "_itemTemplate", template);
        GameObject ads = Ui(Child(go, "Ads"), typeof(Button));
        AdsButtonTask adsButton = ads.AddComponent<AdsButtonTask>();
        GameObject content = Ui(Child(ads, "Content"), typeof(CanvasGroup));
        Set(adsButton, "_content", content.transform);
        Set(adsButton, "_canvasGroup", content.GetComponent<CanvasGroup>());
        Set(adsButton, "_mapUITask", task);
        Set(task, "_adsButton", adsButton);

        GameObject giftView = Ui(Child(go, "Gift"), typeof(Canvas), typeof(UIElementEffect));
        giftView.GetComponent<UIElementEffect>().showAction = giftView.AddComponent<UIElementEffectStableAction>();
        MapUIGift gift = giftView.AddComponent<MapUIGift>();
        gift.text = Text(giftView, "Text");
        gift.image = gift.progressImg = Image(giftView, "Bar");
        gift.grayImg = Image(giftView, "Gray");
        // Unity has no parameterless Material constructor; it needs a Shader, or a Material to
        // copy, unlike these two highlight materials.
        gift.highlightMat = new Material();
        gift.highlightMatGift = new Material();
        gift.boxAnimationContainer = Child(giftView, "Box", typeof(RectTransform)).GetComponent<RectTransform>();
        gift.flowLight = Child(Child(giftView, "Light", typeof(RectTransform)), "FlowLight", typeof(RectTransform)).transform;
        return task;
    }

    // The neighbours tab: the Facebook and visit buttons and the pooled friend item.
    private static MapUISocial MapUISocial(GameObject info) {
        GameObject go = Child(info, "MapUISocial", typeof(RectTransform));
        MapUISocial social = go.AddComponent<MapUISocial>();
        social.hopEnvStatus = HopEnvStatus.Social;
        social.content = Child(go, "Content", typeof(RectTransform)).transform;
        GameObject scroll = Ui(Child(social.content.gameObject, "Scroll"), typeof(ScrollRect));
        Child(go, "Mask", typeof(RectTransform));
        social.itemHolder = Child(scroll, "Items", typeof(RectTransform)).GetComponent<RectTransform>();
        social.facebookItem = Child(social.itemHolder.gameObject, "Facebook", typeof(RectTransform)).GetComponent<RectTransform>();
        social.facebookItemConnect = Button(social.facebookItem.gameObject, "Connect", null);
        social.facebookItemInvite = Button(social.facebookItem.gameObject, "Invite", null);
        social.visitNeighbour = Child(social.itemHolder.gameObject, "VisitNeighbour", typeof(RectTransform), typeof(TutorialedObj)).GetComponent<RectTransform>();
        social.visitNeighbourButton = Button(social.visitNeighbour.gameObject, "Visit", null);
        GameObject item = Child(social.itemHolder.gameObject, "Item", typeof(RectTransform));
        Child(item, "Content", typeof(RectTransform));
        MapUISocialItem socialItem = social.itemPrefab = item.AddComponent<MapUISocialItem>();
        socialItem.headIcon = HeadIcon(item);
        socialItem.fullName = Text(item, "Name");
        socialItem.levelText = Text(item, "Level");
        socialItem.sendGiftButton = Button(item, "SendGift", null);
        socialItem.sendedObj = Child(item, "Sended", typeof(RectTransform));
        socialItem.visitButton = Button(item, "Visit", null);
        GameObject visitors = Child(go, "Visitors", typeof(RectTransform), typeof(CanvasGroup));
        social.visitorGroup = visitors.AddComponent<CanvasGroupFade>();
        social.visitorGroup.canvasGroup = visitors.GetComponent<CanvasGroup>();
        social.visitorTotal = Text(visitors, "Total");
        social.visitorNew = Text(Child(visitors, "New", typeof(RectTransform)), "Num");
        return social;
    }

    // The characters tab: the grid of head icons, made from the head template.
    private static MapUICharacterInfo MapUICharacterInfo(GameObject info) {
        GameObject go = Child(info, "MapUICharacterInfo", typeof(RectTransform));
        MapUICharacterInfo characters = go.AddComponent<MapUICharacterInfo>();
        characters.hopEnvStatus = HopEnvStatus.CharacterInfo;
        GameObject content = Child(go, "Content", typeof(RectTransform));
        Set(characters, "headParent", Child(content, "Heads", typeof(RectTransform)).transform);
        GameObject templates = Child(go, "Templates");
        templates.SetActive(false);
        GameObject head = Child(templates, "Head", typeof(RectTransform), typeof(Button));
        CharacterInfoHeadIcon icon = head.AddComponent<CharacterInfoHeadIcon>();
        head.GetComponent<Button>().onClick.AddListener(icon.OnClick);
        Set(icon, "head", Image(head, "Head"));
        Set(icon, "name", Label(head, "Name"));
        Set(icon, "notiIcon", Child(head, "Noti", typeof(RectTransform)));
        Set(characters, "headPrefab", head);
        return characters;
    }

    // The editor mode's back button.
    private static void MapUIEditer(GameObject ui) {
        GameObject go = Child(ui, "MapUIEditer", typeof(RectTransform));
        MapUIEditer editer = go.AddComponent<MapUIEditer>();
        editer.hopEnvStatus = HopEnvStatus.Editer;
        GameObject back = Button(go, "Back", editer.OnBackClick).gameObject;
        UIElementEffect effect = editer.backButton = back.AddComponent<UIElementEffect>();
        effect.activeChange = true;
        effect.showAction = back.AddComponent<UIElementEffectStableAction>();
        effect.hideAction = back.AddComponent<UIElementEffectStableAction>();
    }

    // The skin panel: the list of skin entries, the details of the picked one, confirm and cancel.
    private static void SkinCustomizePanel(GameObject ui) {
        GameObject go = Ui(Child(ui, "SkinCustomizePanel"), typeof(ToggleGroup));
        SkinCustomizePanel panel = go.AddComponent<SkinCustomizePanel>();
        panel.buttonUIElementEffects = new[] {
            Button(go, "Confirm", panel.OnClickConfirm, typeof(UIElementEffect)).GetComponent<UIElementEffect>(),
            Button(go, "Cancel", panel.OnClickCancel, typeof(UIElementEffect)).GetComponent<UIElementEffect>(),
        };
        Set(panel, "_cancel", go.transform.Find("Cancel").gameObject);
        panel.skinInfo = Child(go, "SkinInfo", typeof(RectTransform), typeof(UIElementEffect)).GetComponent<UIElementEffect>();
        panel.scrollRect = Ui(Child(go, "Scroll"), typeof(ScrollRect)).GetComponent<ScrollRect>();
        panel.leftView = Child(go, "Left", typeof(RectTransform));
        panel.rightView = Child(go, "Right", typeof(RectTransform));
        panel.itemsHolder = Child(Child(panel.scrollRect.gameObject, "Mask", typeof(RectTransform)), "Items", typeof(RectTransform)).transform;
        GameObject item = Ui(Child(panel.itemsHolder.gameObject, "Item"), typeof(Button));
        SkinChoiceItem choice = item.AddComponent<SkinChoiceItem>();
        item.GetComponent<Button>().onClick.AddListener(choice.OnClick);
        choice.icon = Image(item, "Icon");
        Set(choice, "_unselected", Child(item, "Unselected", typeof(RectTransform)));
        Set(choice, "_new", Child(item, "New", typeof(RectTransform)));
        Set(choice, "_selected", Child(item, "Selected", typeof(RectTransform)));
        panel.items = new List<SkinChoiceItem> { choice };
        Set(panel, "_selected", Child(go, "Selected", typeof(RectTransform)).transform);
        GameObject owned = Child(go, "Owned", typeof(RectTransform));
        GameObject unowned = Child(go, "Unowned", typeof(RectTransform));
        Set(panel, "_owned", owned);
        Set(panel, "_nameOwned", Label(owned, "NameOwned", "skin.name."));
        Set(panel, "_unowned", unowned);
        Set(panel, "_nameUnowned", Label(unowned, "NameUnowned", "skin.name."));
        Set(panel, "_coinNum", Text(unowned, "CoinNum"));
    }

    // The visit mode's bar: the visited player's name and head, the found-skin view (hidden as it wakes, shown for 3 s), add-friend and back.
    private static void MapUIVisit(GameObject ui) {
        GameObject go = Child(ui, "MapUIVisit", typeof(RectTransform));
        MapUIVisit visit = go.AddComponent<MapUIVisit>();
        visit.hopEnvStatus = HopEnvStatus.Visit;
        visit.userName = Text(go, "UserName");
        visit.userIcon = HeadIcon(go);
        GameObject unlock = Child(go, "Unlock", typeof(RectTransform), typeof(UIElementEffect));
        visit.unlockView = unlock.GetComponent<UIElementEffect>();
        visit.unlockView.activeChange = true;
        visit.unlockView.showAction = unlock.AddComponent<UIElementEffectStableAction>();
        visit.unlockView.hideAction = unlock.AddComponent<UIElementEffectStableAction>();
        visit.unlockView.autoHideTimeLength = 3;
        visit.unlockIcon = Image(unlock, "Icon");
        visit.unlockDes = Label(unlock, "Des", "skin.found");
        visit.addFriendButton = Button(go, "AddFriend", visit.OnAddClick).gameObject;
        Button(go, "Back", visit.OnBackClick);
    }

    // The side entry buttons: daily bonus and mail load their button prefab; the diamond gift's and the
    // download status' buttons hold the views their entries bind.
    private static void MapButtonEntries(GameObject ui) {
        GameObject go = Child(ui, "MapButtonEntry", typeof(RectTransform));
        MapButtonEntryContainer container = go.AddComponent<MapButtonEntryContainer>();
        container.inCurveAction = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        container.outCurveAction = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        container.upCurveAction = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Child(go, "DailyBonus", typeof(RectTransform)).AddComponent<HopUIDailyBonusEntry>().buttonPrafebName = "DailyBonus";
        Child(go, "MailBox", typeof(RectTransform)).AddComponent<HopUIMailBoxEntry>().buttonPrafebName = "MailBox";
        HopUIDiamondGiftEntry gift = Child(go, "DiamondGift", typeof(RectTransform)).AddComponent<HopUIDiamondGiftEntry>();
        gift.text_time = Text(Button(gift.gameObject, "Content", gift.OnClick).gameObject, "Time");
        HopUIDownloadStatusBoxEntry download = Child(go, "DownloadStatus", typeof(RectTransform)).AddComponent<HopUIDownloadStatusBoxEntry>();
        GameObject status = Button(download.gameObject, "Content", download.OnClick).gameObject;
        download.connectStatus = Child(status, "Connect", typeof(RectTransform));
        download.disconnectStatus = Child(status, "Disconnect", typeof(RectTransform));
    }

    // The letter cutscene's view with its subtitle player.
    private static void Letter(GameObject overlay) {
        GameObject go = Child(overlay, "Letter", typeof(RectTransform));
        Letter letter = go.AddComponent<Letter>();
        GameObject nodes = Child(go, "Nodes", typeof(RectTransform));
        nodes.SetActive(false);
        SubtitlePlayer subtitle = Child(nodes, "Subtitle", typeof(RectTransform)).AddComponent<SubtitlePlayer>();
        Set(subtitle, "_text", Text(subtitle.gameObject, "Text"));
        Set(letter, "_subtitlePlayer", subtitle);
        Set(letter, "_subtitleKey", "letter.subtitle");
        Set(letter, "_spineAnchoredObj", Child(nodes, "SpineAnchor").transform);
        Set(letter, "_spineParent", Child(nodes.transform.Find("SpineAnchor").gameObject, "Spine").transform);
        Set(letter, "nodes", new[] { nodes });
        Child(nodes, "FadeIn", typeof(RectTransform), typeof(Image), typeof(FullScreenFadeIn));
    }

    // The map's world: MapManager with the visit view point and the animal area (birds and butterflies) of the Garden.
    private static void HopEnv(GameObject env) {
        MapManager manager = env.AddComponent<MapManager>();
        manager.visitMapCameraViewPoint = Child(env, "VisitViewPoint", typeof(MapCameraViewPoint)).GetComponent<MapCameraViewPoint>();
        GameObject animals = Child(env, "GardenAnimals");
        MapAnimalArea area = manager.bonusLevelMapAnimalArea = animals.AddComponent<MapAnimalArea>();
        area.areaId = "Garden";
        area.birdsHolder = Child(animals, "Birds").transform;
        for (int i = 0; i < 2; i++) {
            GameObject point = Child(area.birdsHolder.gameObject, "BirdPoint" + i, typeof(MapBirdPoint));
            point.transform.position = new Vector3(i * 4 - 2, 3, 0);
            point.GetComponent<MapBirdPoint>().targetBirdTypes.AddRange(MapAnimalArea.defaultBirdTypes);
        }
        area.southPoint = Child(animals, "South", typeof(MapBirdPoint)).GetComponent<MapBirdPoint>();
        area.southPoint.transform.position = new Vector3(0, 20, 0);
        area.birdCount = 1;
        area.butterflysHolder = Child(animals, "Butterflys").transform;
        for (int i = 0; i < 2; i++) {
            Child(area.butterflysHolder.gameObject, "ButterflyPoint" + i, typeof(MapButterflyPoint)).transform.position = new Vector3(i * 2 - 1, 1, i * 2 - 1);
        }
        area.butterflyCount = 1;
    }

    private static void Charactors(GameObject go) {
        GameObject c1 = Child(go, "C1", typeof(UnityEngine.AI.NavMeshAgent), typeof(Animator), typeof(SkinnedMeshRenderer));
        MapCharactorObject charactor = c1.AddComponent<MapCharactorObject>();
        charactor.skins = new[] { new Mesh() };
        charactor.headRoot = Child(c1, "HeadRoot");
    }

    // The Garden area: the objects ObjectConfig names with their skins, the skin indicator, the wishing
    // tree, the task buildings TaskConfig names and the characters' idle point.
    private static void Garden(GameObject go) {
        EnviromentObject(go, "Sofa", "-1", "0", "1", "2", "3");
        EnviromentObject(go, "Lamp", "-1", "0");
        GameObject indicator = Child(Child(go, "Indicators"), "Sofa", typeof(MapCameraViewPoint));
        GameObject editor = Child(indicator, MapIndicatorObject.EditorView);
        Child(editor, MapIndicatorObject.EditorIconView);
        Child(editor, MapIndicatorObject.EditorNoticeView);
        Child(indicator, MapIndicatorObject.NoticeView);
        Child(indicator, MapIndicatorObject.UnlockNoticeView);
        indicator.AddComponent<MapIndicatorObject>();
        WishingTree(go);
        foreach (string taskId in new[] { "T_GardenSofa", "T_GardenLamp", "T_BedroomCleanWishtree", "T_EntranceMeettheNeighbors", "T_BedroomTakeanap" }) {
            GameObject building = Child(go, taskId, typeof(RectTransform));
            MapBuildingInfoObject info = building.AddComponent<MapBuildingInfoObject>();
            info.finished = Child(building, "Finished", typeof(RectTransform));
            info.building = Child(building, "Building", typeof(RectTransform));
            Text(info.building, "Time");
        }
        IdlePoint(go, "P_GardenIdle", new Vector3(0, 0, 3));
        IdlePoint(go, "P_GardenRest", new Vector3(0.5f, 0, -1));
    }

    // A point the characters idle at, with the spot each character walks to.
    private static void IdlePoint(GameObject area, string id, Vector3 position) {
        GameObject point = Child(area, id);
        Child(point, "C1").transform.position = position;
        point.AddComponent<MapPoint>();
    }

    private static GameObject EnviromentObject(GameObject area, string id, params string[] skinNames) {
        GameObject go = Child(area, id);
        GameObject skins = Child(go, "Skins");
        foreach (string skin in skinNames) {
            Child(skins, skin);
        }
        go.AddComponent<MapEnviromentObject>();
        return go;
    }

    // The wishing tree: hidden (skin -1) until its task is done, then tree version 1 with its ribbons.
    private static void WishingTree(GameObject area) {
        GameObject go = Child(area, "WishingTree");
        GameObject skins = Child(go, "Skins");
        Child(skins, "-1");
        GameObject tree = Child(skins, "1");
        MapWishingTreeItem item = tree.AddComponent<MapWishingTreeItem>();
        item.ui = Child(tree, "UI").transform;
        item.flyNode = Child(tree, "FlyNode").transform;
        item.flyRibbonAnim = Child(item.flyNode.gameObject, "FlyRibbon", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        item.ribbons = new Transform[10];
        for (int i = 0; i < item.ribbons.Length; i++) {
            item.ribbons[i] = Child(tree, "Ribbon" + i).transform;
            Sprite ribbon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            ribbon.name = "Ribbon" + i % 3;
            Child(item.ribbons[i].gameObject, "Ribbon", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = ribbon;
        }
        go.AddComponent<MapWishingTree>();
    }

    // The star gift bar's chest.
    private static void Gift(GameObject go) {
        go.AddComponent<RectTransform>();
        RewardBoxConfig box = go.AddComponent<RewardBoxConfig>();
        box.image = Image(go, "Image");
        box.anim = Ui(Child(go, "Anim"), typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        // Its opening animation ("shou") reveals the awards at its event.
        SkeletonDataAsset chest = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // In spine-unity a SkeletonDataAsset from CreateInstance has no skeleton JSON, so
        // GetSkeletonData gives null rather than data to add the chest's clip to. Real Spine
        // builds an Animation from a name, its timelines and a duration, with events held in an
        // event timeline, not from an event passed in directly.
        chest.GetSkeletonData(false).Animations.Add(new Spine.Animation("shou", 1f, new Spine.Event(0.5f, new Spine.EventData("open"))));
        box.anim.skeletonDataAsset = chest;
        box.rewardItemMoveBeginPos = go.transform;
        box.sourceType = RewardBoxSourceType.Gift;
    }

    private static void SpeechBubble(GameObject go) {
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        SpeechBubble bubble = go.AddComponent<SpeechBubble>();
        bubble.content = Child(go, "Content", typeof(RectTransform));
        GameObject background = Child(bubble.content, "BackgroundImage", typeof(RectTransform));
        Set(bubble, "_text", Text(background, "Text"));
        SpeechBubbleArrow arrow = Child(background, "Arrow", typeof(RectTransform)).AddComponent<SpeechBubbleArrow>();
        Set(arrow, "_backgroundImage", background.GetComponent<RectTransform>());
        Set(bubble, "_arrow", arrow);
    }

    private static void ImaginationBubble(GameObject go) {
        go.AddComponent<RectTransform>();
        ImaginationBubble bubble = go.AddComponent<ImaginationBubble>();
        bubble.content = Child(go, "Content", typeof(RectTransform));
        Image(Child(bubble.content, "BackgroundImage", typeof(RectTransform)), "ImaginationImage");
    }

    private static void NoticeBubble(GameObject go) {
        go.AddComponent<RectTransform>();
        NoticeBubble bubble = go.AddComponent<NoticeBubble>();
        bubble.content = Child(go, "Content", typeof(RectTransform));
        Set(bubble, "_text", Text(Child(bubble.content, "BackgroundImage", typeof(RectTransform)), "Text"));
        bubble.inOutCurve = go.AddComponent<UIElementEffectCurveTemplateAction>();
    }

    // The box that sends a player short of stars to the next level.
    private static void AddStarBox(GameObject go) {
        go.AddComponent<RectTransform>();
        AddStarBox box = go.AddComponent<AddStarBox>();
        Button(go, "Play", box.OnLevelButtonClick);
        Button(go, "Close", box.OnClose);
    }

    // The box that hands out the stars of tasks taken back by a config update.
    private static void TaskUpdateUI(GameObject go) {
        go.AddComponent<RectTransform>();
        TaskUpdateShow box = go.AddComponent<TaskUpdateShow>();
        box.contentReduce = Text(go, "Reduce");
        box.contentAdd = Text(go, "Add");
        box.contentModify = Text(go, "Modify");
        box.btn_ok = Button(go, "OK", box.ConfirmUpdate);
        box.go_star = Child(go, "Star", typeof(RectTransform));
        box.text_starNum = Text(box.go_star, "Num");
    }

    // The build's speed-up box: the time left, the diamond cost, the video ad button.
    private static void TimeSpeedUpBox(GameObject go) {
        go.AddComponent<RectTransform>();
        TimeSpeedUpBox box = go.AddComponent<TimeSpeedUpBox>();
        box.buildingView = Child(go, "Building", typeof(RectTransform));
        box.finishedView = Child(go, "Finished", typeof(RectTransform));
        box.countDownText = Text(box.buildingView, "CountDown");
        Button speedUp = Button(box.buildingView, "SpeedUp", box.OnSpeedUp);
        box.costText = Text(speedUp.gameObject, "Cost");
        box.costTextFree = Child(speedUp.gameObject, "Free", typeof(RectTransform));
        box.charactorIcon = Ui(Child(go, "Charactor"), typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        GameObject ads = Ui(Child(box.buildingView, "Ads"), typeof(Button));
        AdsButtonBuildSpeedUp adsButton = ads.AddComponent<AdsButtonBuildSpeedUp>();
        Set(adsButton, "_text", Text(ads, "Text"));
        Set(box, "_adsButton", adsButton);
        Button(box.finishedView, "OK", box.OnSpeedUp);
        Button(go, "Close", box.OnClose);
    }

    // A character's card: full name, relation, biography, head and the fun facts known so far.
    private static void CharacterInfoBox(GameObject go) {
        go.AddComponent<RectTransform>();
        CharacterInfoPanel box = go.AddComponent<CharacterInfoPanel>();
        Set(box, "fullName", Label(go, "FullName"));
        Set(box, "relation", Text(go, "Relation"));
        Set(box, "biography", Text(go, "Biography"));
        Set(box, "headIcon", Image(go, "Head"));
        GameObject funFact = Child(Child(go, "FunFacts", typeof(RectTransform)), "FunFact", typeof(RectTransform));
        Text(funFact, "Text");
        Set(box, "funFact", funFact);
        Button(go, "Close", box.OnClose);
    }

    // The box that names the player or an object.
    private static void InputNameBox(GameObject go) {
        go.AddComponent<RectTransform>();
        InputNameBox box = go.AddComponent<InputNameBox>();
        box.inputContent = Child(go, "Content", typeof(RectTransform));
        box.startHolder = Child(go, "Start", typeof(RectTransform)).transform;
        box.endHolder = Child(go, "End", typeof(RectTransform)).transform;
        box.titleText = Label(box.inputContent, "Title", "inputName.title.");
        box.input = Ui(Child(box.inputContent, "Input"), typeof(InputField)).GetComponent<InputField>();
        Button(box.inputContent, "OK", box.OnClick);
        box.closeButton = Button(box.inputContent, "Close", box.OnClose).gameObject;
    }

    private static HeadIcon HeadIcon(GameObject parent) {
        GameObject go = Child(parent, "HeadIcon", typeof(RectTransform));
        HeadIcon icon = go.AddComponent<HeadIcon>();
        Set(icon, "_iconImgFaceBook", Image(go, "FaceBook"));
        Set(icon, "_iconImgFaceBookEmpty", Image(go, "FaceBookEmpty"));
        Set(icon, "_iconImgMM", Image(go, "MM"));
        return icon;
    }

    // A button calling the handler its script offers (null where the script adds its own listener).
    private static Button Button(GameObject parent, string name, UnityAction handler, params System.Type[] scripts) {
        GameObject go = Ui(Child(parent, name), typeof(Button));
        foreach (System.Type script in scripts) {
            go.AddComponent(script);
        }
        Button button = go.GetComponent<Button>();
        if (handler != null) {
            button.onClick.AddListener(handler);
        }
        return button;
    }

    private static Text Text(GameObject parent, string name) {
        return Ui(Child(parent, name), typeof(Text)).GetComponent<Text>();
    }

    private static Image Image(GameObject parent, string name) {
        return Ui(Child(parent, name), typeof(Image)).GetComponent<Image>();
    }

    private static UITextLanguage Label(GameObject parent, string name, string langKey = null) {
        UITextLanguage label = Ui(Child(parent, name), typeof(Text)).AddComponent<UITextLanguage>();
        label.checkStartKeys = new string[0];
        label.langKey = langKey;
        return label;
    }

    private static GameObject Ui(GameObject go, params System.Type[] scripts) {
        if (go.GetComponent<RectTransform>() == null) {
            go.AddComponent<RectTransform>();
        }
        foreach (System.Type script in scripts) {
            go.AddComponent(script);
        }
        return go;
    }
}
