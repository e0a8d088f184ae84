// Stand-in for the popup prefab files that PopupPanelManager loads.
using Spine.Unity;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameScenes;

/// <summary>
/// Builds each popup in code: Declare registers a builder for each path with
/// EngineLoop.DeclarePrefab, and each builder fills the GameObject it is given. Box adds a
/// RectTransform and the popup's component to that GameObject. Part, Button and Label each make a
/// named child through Child, with a RectTransform and the component they return. Button also adds
/// the given click listener to that child's Button. The builders store the children and components
/// they make in the box's fields, either directly or through Set.
/// </summary>
public static class PopupContent {
    // The icons of the IAP items (IAP.json), as IconPrefabs holds one for each.
    private static readonly string[] IapIcons = { "diamond_1", "diamond_2", "gift_0", "gift_1" };
    // DiamondShop's pack tiles, one for each pack of DiamondPay.json.
    private const int ShopTiles = 2;

    public static void Declare() {
        EngineLoop.DeclarePrefab("Popup/EnergyBox", EnergyBox);
        EngineLoop.DeclarePrefab("Popup/DiamondShop", DiamondShop);
        foreach (string icon in IapIcons) {
            EngineLoop.DeclarePrefab("IconPrefabs/" + icon, go => go.AddComponent<Image>().sprite = new Sprite());
        }
        EngineLoop.DeclarePrefab("MTPurchaseManager/MTIPurchasePlatformItem", go => go.AddComponent<QuabeRex.Purchase.MTStorePurchasePlatform>());
        EngineLoop.DeclarePrefab("Popup/PurchasePromptBox", PurchasePromptBox);
        // The top bar's effect as the diamonds that the boxes fly arrive.
        EngineLoop.DeclarePrefab("Popup/CoinScaleGiftBox", CoinScaleGiftBox);
        EngineLoop.DeclarePrefab("Popup/DailyBonus", DailyBonus);
        EngineLoop.DeclarePrefab("UIRewardAnimation/DailyBonusBox", DailyBonusBox);
        EngineLoop.DeclarePrefab("Popup/OpenGiftView", OpenGiftView);
        EngineLoop.DeclarePrefab("Popup/MailBox", MailBox);
        EngineLoop.DeclarePrefab("Popup/MailLetterPaper", MailLetterPaper);
        EngineLoop.DeclarePrefab("Popup/SendAndAskLifeBox", SendAndAskLifeBox);
        EngineLoop.DeclarePrefab("Popup/SettingBox", SettingBox);
        EngineLoop.DeclarePrefab("Popup/UserSyncChooseBox", UserSyncChooseBox);
        EngineLoop.DeclarePrefab("Popup/UserSyncConfirmBox", UserSyncConfirmBox);
        EngineLoop.DeclarePrefab("Popup/FB1stLoginAwardBox", FB1stLoginAwardBox);
        EngineLoop.DeclarePrefab("Popup/FacebookConnectedBox", go => {
            FacebookConnectedBox box = Box<FacebookConnectedBox>(go);
            Button(go, "Close", box.OnClose);
            Button(go, "OK", box.OnOk);
        });
        EngineLoop.DeclarePrefab("Popup/Alert_NoAds", go => Button(go, "Close", Box<AlertNoAds>(go).OnClose));
        EngineLoop.DeclarePrefab("Popup/VideoAdsRewardBox", VideoAdsRewardBox);
        EngineLoop.DeclarePrefab("Popup/MapUIRatingGame", MapUIRatingGame);
        EngineLoop.DeclarePrefab("Popup/RatingGameFeedbackBox", RatingGameFeedbackBox);
        EngineLoop.DeclarePrefab("Popup/Notifications", go => {
            NoticeBox box = Box<NoticeBox>(go);
            Set(box, "content", Part<Text>(go, "Content"));
            Button(go, "Confirm", box.OnConfirm);
            Button(go, "NotNow", box.OnNotNow);
        });
        EngineLoop.DeclarePrefab("Popup/Alert_OK", go => Button(go, "OK", Alert(go).onBtEnsure));
        EngineLoop.DeclarePrefab("Popup/Alert_Close", go => Button(go, "Close", Alert(go).onBtClose));
        EngineLoop.DeclarePrefab("Popup/Alert_CloseOK", go => {
            Alert alert = Alert(go);
            Button(go, "Close", alert.onBtClose);
            Button(go, "OK", alert.onBtEnsure);
        });
        EngineLoop.DeclarePrefab("Popup/GameQuitComfirmBox", go => {
            GameQuitComfirmBox box = Box<GameQuitComfirmBox>(go);
            Button(go, "Continue", box.OnContinueClick);
            Button(go, "Quit", box.OnQuitClick);
        });
        EngineLoop.DeclarePrefab("Popup/NetworkDisconnectivityBox", go => Button(go, "Close", Box<NetworkDisconnectivityBox>(go).OnClose));
        EngineLoop.DeclarePrefab("Popup/ResourcesDownloadBox", ResourcesDownloadBox);
        EngineLoop.DeclarePrefab("Popup/NotEnoughStorageBox", go => Button(go, "Close", Box<NotEnoughStorageBox>(go).OnClose));
        EngineLoop.DeclarePrefab("Popup/CheatPanel", CheatPanel);
        EngineLoop.DeclarePrefab("Popup/CheatButton", go => {
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Part<Text>(go, "Text");
        });
    }

    private static void EnergyBox(GameObject go) {
        EnergyBox box = Box<EnergyBox>(go);
        box.fullView = Child(go, "Full");
        box.fullSendButton = Button(box.fullView, "Send", box.OnSendFriends).gameObject;
        box.countdownView = Child(go, "CountDown");
        box.countdownText = Part<Text>(box.countdownView, "Time");
        box.countdownBuyButtonCostText = Part<Text>(Button(box.countdownView, "Buy", box.OnBuy).gameObject, "Cost");
        box.countdownAskButton = Button(box.countdownView, "Ask", box.OnAskFriends).gameObject;
        box.titleFull = Child(go, "TitleFull");
        box.titleCountDown = Child(go, "TitleCountDown");
        box.flyProp = FlyProp(Child(go, "FlyLives", typeof(RectTransform)), SysteItemType.Energy);
        GameObject ads = Child(go, "Ads", typeof(RectTransform), typeof(Image), typeof(Button));
        AdsButtonEnergy adsButton = ads.AddComponent<AdsButtonEnergy>();
        Set(adsButton, "flyProp", FlyProp(Child(ads, "FlyLives", typeof(RectTransform)), SysteItemType.Energy));
        Set(box, "_adsButton", adsButton);
        Button(go, "Close", box.OnClose);
    }

    private static void DiamondShop(GameObject go) {
        DiamondShopBox box = Box<DiamondShopBox>(go);
        box.MoreBtn = Button(go, "MoreBtn", box.UnFold).gameObject;
        Button(go, "Close", box.ClickClose);
        box.BgRect = Part<RectTransform>(go, "Bg");
        box.scrollRect = Part<ScrollRect>(go, "Scroll");
        box.Rect_Grid = Part<RectTransform>(box.scrollRect.gameObject, "Grid");
        box.Rect_Gift = Part<RectTransform>(box.Rect_Grid.gameObject, "Gift");
        DiamondShopItem gift = ShopTile(box.Rect_Gift.gameObject, "shopItemGift");
        gift.InfoList = new GameObject[3];
        for (int i = 0; i < gift.InfoList.Length; i++) {
            gift.InfoList[i] = Child(gift.gameObject, "Info" + i, typeof(RectTransform));
            Part<Image>(gift.InfoList[i], "IconGold");
            Part<Text>(gift.InfoList[i], "NumText");
        }
        box.Rect_Normail = Part<RectTransform>(box.Rect_Grid.gameObject, "Normal");
        box.items = new DiamondShopItem[ShopTiles];
        for (int i = 0; i < box.items.Length; i++) {
            box.items[i] = ShopTile(box.Rect_Normail.gameObject, "shopItem" + i);
        }
    }

    private static DiamondShopItem ShopTile(GameObject parent, string name) {
        GameObject tile = Child(parent, name, typeof(RectTransform));
        DiamondShopItem item = tile.AddComponent<DiamondShopItem>();
        item.hotIcon = Child(tile, "Hot");
        item.bestValueIcon = Child(tile, "BestValue");
        item.icon = Part<Image>(tile, "Icon");
        item.num = Part<Text>(tile, "Num");
        item.name = Label(tile, "Name", "iap.name.");
        item.price = Part<Text>(Button(tile, "Buy", item.OnBuy).gameObject, "Price");
        return item;
    }

    private static void PurchasePromptBox(GameObject go) {
        PurchasePromptBox box = Box<PurchasePromptBox>(go);
        box.succView = Child(go, "Succ");
        box.succIcon = Part<Image>(box.succView, "Icon");
        box.succName = Label(box.succView, "Name", "iap.name.");
        box.succButton = Button(box.succView, "Continue", box.OnContinue);
        box.flyProp = FlyProp(Child(box.succView, "FlyDiamonds", typeof(RectTransform)), SysteItemType.Diamond);
        box.infoGold = Child(box.succView, "Gold");
        Part<Text>(box.infoGold, "Num");
        box.infoUnlimite = Child(box.succView, "Unlimited");
        Part<Text>(box.infoUnlimite, "Num");
        box.infoItem = Child(box.succView, "Item");
        Part<Image>(box.infoItem, "Icon");
        Part<Text>(box.infoItem, "Num");
        box.failedView = Child(go, "Failed");
        box.failedTitle = Label(box.failedView, "Title", "purchase.title.");
        box.failedDes = Label(box.failedView, "Des", "purchase.des.");
        box.failedButton = Label(Button(box.failedView, "Button", box.OnContinue).gameObject, "Text", "purchase.button.");
    }

    private static void CoinScaleGiftBox(GameObject go) {
        CoinSaleGiftBoxPop box = Box<CoinSaleGiftBoxPop>(go);
        box.Title = Label(go, "Title", "iap.name.");
        box.GiftBg = new GameObject[5];
        for (int i = 0; i < box.GiftBg.Length; i++) {
            box.GiftBg[i] = Child(go, "GiftBg" + i);
        }
        box.Gold = Part<Text>(go, "Gold");
        box.UnlimiLife = Part<Text>(go, "UnlimitedLife");
        box.ItemGameObject = Child(go, "Item");
        box.ItemIcon = Part<Image>(box.ItemGameObject, "Icon");
        box.ItemText = Part<Text>(box.ItemGameObject, "Num");
        box.OriginalPrice = Part<Text>(go, "OriginalPrice");
        box.ButtonContent = Button(go, "Buy", box.Purchase).gameObject;
        box.Price1 = Part<Text>(box.ButtonContent, "Price1");
        box.Price2 = Part<Text>(box.ButtonContent, "Price2");
        box.LoadingImage = Child(go, "Loading", typeof(RectTransform), typeof(Image));
        Button(go, "Close", box.Close);
    }

    private static void DailyBonus(GameObject go) {
        HopUIDailyBonus box = Box<HopUIDailyBonus>(go);
        Set(box, "boxAnimationContainer", Part<RectTransform>(go, "Box"));
        HopUIDailyBonusCell[] cells = new HopUIDailyBonusCell[HopDailyBonusModel.CYCLE_COUNT];
        for (int i = 0; i < cells.Length; i++) {
            HopUIDailyBonusCell cell = cells[i] = Child(go, "Day" + (i + 1)).AddComponent<HopUIDailyBonusCell>();
            cell.bgSelected = Child(cell.gameObject, "BgSelected");
            cell.boxOpened = Child(cell.gameObject, "BoxOpened");
            cell.boxClosed = Child(cell.gameObject, "BoxClosed");
            cell.checkMark = Child(cell.gameObject, "CheckMark");
            cell.titleNormal = Child(cell.gameObject, "Title");
            cell.titleSelected = Child(cell.gameObject, "TitleSelected");
        }
        Set(box, "_cells", cells);
        Button(go, "Claim", box.Claim);
        Button(go, "Close", box.ClosePanel);
    }

    // The daily bonus chest that OpenGiftView opens.
    private static void DailyBonusBox(GameObject go) {
        go.AddComponent<RectTransform>();
        RewardBoxConfig config = go.AddComponent<RewardBoxConfig>();
        config.anim = Part<SkeletonGraphic>(go, "Spine");
        // Its opening animation ("shou") reveals the awards at its event.
        SkeletonDataAsset chest = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        chest.GetSkeletonData(false).Animations.Add(new Spine.Animation("shou", 1f, new Spine.Event(0.5f, new Spine.EventData("open"))));
        config.anim.skeletonDataAsset = chest;
        config.rewardItemMoveBeginPos = Part<RectTransform>(go, "ItemsBegin");
        config.sourceType = RewardBoxSourceType.DailyBonus;
    }

    private static void OpenGiftView(GameObject go) {
        OpenGiftView box = Box<OpenGiftView>(go);
        box.itemsHolder = Part<RectTransform>(go, "Items");
        box.itemPerfab = Child(box.itemsHolder.gameObject, "Item", typeof(RectTransform));
        GameObject prop = Child(box.itemPerfab, "Prop", typeof(RectTransform), typeof(Image), typeof(FlyProp));
        Part<Text>(prop, "Num");
        box.plusPerfab = Child(box.itemsHolder.gameObject, "Plus", typeof(RectTransform), typeof(Image));
        box.continueWord = Part<Text>(go, "Continue");
        box.introduceWord = Part<Text>(go, "Introduce");
        box.animationContainer = Part<RectTransform>(go, "BoxContainer");
        box.unlockView = Part<UIElementEffect>(go, "Unlock");
        box.unlockIcon = Part<Image>(box.unlockView.gameObject, "Icon");
        box.unlockDes = Label(box.unlockView.gameObject, "Des", "skin.found");
    }

    private static void MailBox(GameObject go) {
        MailBoxUI box = Box<MailBoxUI>(go);
        box.scrollRect = Part<ScrollRect>(go, "Scroll");
        box.itemParent = Part<RectTransform>(box.scrollRect.gameObject, "Content");
        box.acceptAllButton = Button(go, "AcceptAll", box.OnAcceptAll);
        Button(go, "Close", box.OnClose);
        GameObject row = Child(box.itemParent.gameObject, "MailItem", typeof(RectTransform));
        MailItemInfo item = box.itemTemplate = row.AddComponent<MailItemInfo>();
        item.icon = Part<Image>(row, "Icon");
        item.content = Part<Text>(row, "Content");
        item.headIcon = HeadIcon(row);
        Button(row, "Accept", item.Accept);
        item.BtnRefuse = Button(row, "Refuse", item.Refuse).gameObject;
        item.iconList = new Sprite[System.Enum.GetValues(typeof(MailData.EMailType)).Length];
        for (int i = 0; i < item.iconList.Length; i++) {
            item.iconList[i] = new Sprite();
        }
    }

    private static void MailLetterPaper(GameObject go) {
        MailLetterPaper paper = Box<MailLetterPaper>(go);
        paper.reward = Child(go, "Reward", typeof(RectTransform));
        Part<Image>(paper.reward, "Image");
        Part<Text>(paper.reward, "Num");
        paper.Text_Content = Part<Text>(go, "Content");
        GameObject photo = Child(go, "Photo", typeof(RectTransform));
        paper.photoParent = new[] { photo.transform };
        paper.photo = new[] { Part<RawImage>(photo, "Image") };
        Button(go, "Claim", paper.OnClaim);
    }

    // SendMessageBox wires its send, ask, invite and login buttons itself.
    private static void SendAndAskLifeBox(GameObject go) {
        SendMessageBox box = Box<SendMessageBox>(go);
        box.layoutItemWidth = box.layoutItemHeight = 200;
        box.titleSend = Label(go, "TitleSend", "sendLife.title").GetComponent<Text>();
        box.titleAsk = Label(go, "TitleAsk", "askLife.title").GetComponent<Text>();
        box.selectAllView = Child(Button(go, "SelectAll", box.OnSelectAllChanged).gameObject, "Check");
        box.itemHolder = Part<RectTransform>(go, "Items");
        GameObject itemObject = Child(box.itemHolder.gameObject, "Friend", typeof(RectTransform), typeof(Image), typeof(Button));
        SendMessageItem item = box.itemPrefab = itemObject.AddComponent<SendMessageItem>();
        itemObject.GetComponent<Button>().onClick.AddListener(item.OnSelectChanged);
        item.selectView = Child(itemObject, "Selected");
        item.headIcon = HeadIcon(itemObject);
        item.fullName = Part<Text>(itemObject, "Name");
        box.sendButton = Part<Button>(go, "Send").gameObject;
        box.askButton = Part<Button>(go, "Ask").gameObject;
        box.inviteButton = Part<Button>(go, "Invite").gameObject;
        box.loginButton = Part<Button>(go, "Login").gameObject;
        Button(go, "Close", box.OnClose);
    }

    private static HeadIcon HeadIcon(GameObject parent) {
        GameObject go = Child(parent, "Head", typeof(RectTransform));
        HeadIcon head = go.AddComponent<HeadIcon>();
        Set(head, "_iconImgFaceBook", Part<Image>(go, "FaceBook"));
        Set(head, "_iconImgFaceBookEmpty", Part<Image>(go, "FaceBookEmpty"));
        Set(head, "_iconImgMM", Part<Image>(go, "MM"));
        return head;
    }

    private static void SettingBox(GameObject go) {
        SettingBox box = Box<SettingBox>(go);
        box.nameItems = new NameItem[] { new NameItem { name = "P0" }, new NameItem { name = "C1" } };
        for (int i = 0; i < box.nameItems.Length; i++) {
            GameObject item = Child(go, "Name" + box.nameItems[i].name, typeof(RectTransform));
            box.nameItems[i].lockView = Child(item, "Lock", typeof(RectTransform));
            Button unlock = Button(item, "Unlock", null);
            UnityEventTools.AddIntPersistentListener(unlock.onClick, box.OnChangeName, i);
            box.nameItems[i].unlockView = unlock.gameObject;
        }
        box.facebookDisconnectedButton = Button(go, "Connect", box.ConnectFaceBook).gameObject;
        box.facebookConnectedButton = Button(go, "Disconnect", box.DisConnectFaceBook).gameObject;
        box.rateButton = Button(go, "Rate", box.OnRate).gameObject;
        box.achievementButton = Button(go, "Achievement", box.OnAchievement).gameObject;
        box.musicToggle = Part<Toggle>(go, "Music");
        box.musicToggle.onValueChanged.AddListener(box.OnMusic);
        box.soundToggle = Part<Toggle>(go, "Sound");
        box.soundToggle.onValueChanged.AddListener(box.OnSound);
        box.userFacebookHeadImg = Part<Image>(go, "FacebookHead");
        box.userFacebookHeadImgMM = Part<Image>(go, "FacebookHeadMM");
        box.newSupportCautionAnim = Part<SkeletonGraphic>(Button(go, "Support", box.OnSupport).gameObject, "NewMessage");
        Button(go, "UserInfo", box.OnUserInfo);
        Button(go, "Close", box.OnClose);
    }

    private static void UserSyncChooseBox(GameObject go) {
        UserSyncChooseBox box = Box<UserSyncChooseBox>(go);
        box.serverLevelNum = Part<Text>(go, "ServerLevel");
        box.serverGoldNum = Part<Text>(go, "ServerGold");
        box.serverStarNum = Part<Text>(go, "ServerStar");
        box.localLevelNum = Part<Text>(go, "LocalLevel");
        box.localGoldNum = Part<Text>(go, "LocalGold");
        box.localStarNum = Part<Text>(go, "LocalStar");
        Button(go, "Server", box.OnServer);
        Button(go, "Local", box.OnLocal);
    }

    private static void UserSyncConfirmBox(GameObject go) {
        UserSyncConfirmBox box = Box<UserSyncConfirmBox>(go);
        box.okButton = Button(go, "OK", box.OnOK);
        Button(go, "Cancel", box.OnCancel);
        box.serverLevel = Part<Text>(go, "ServerLevel");
        box.input = Part<InputField>(go, "Input");
        box.input.onValueChanged.AddListener(box.OnValueChanged);
    }

    private static void FB1stLoginAwardBox(GameObject go) {
        FB1stLoginAwardBox box = Box<FB1stLoginAwardBox>(go);
        Set(box, "_rewardNum", Part<Text>(go, "Num"));
        Set(box, "_flyProp", FlyProp(Child(go, "FlyDiamonds", typeof(RectTransform)), SysteItemType.Diamond));
        Set(box, "_okButton", Button(go, "OK", box.OnOk));
        Set(box, "_CloseButton", Button(go, "Close", box.OnClose));
    }

    // The task reward's coins; its ad button wires itself.
    private static void VideoAdsRewardBox(GameObject go) {
        VideoAdsRewardBox box = Box<VideoAdsRewardBox>(go);
        Set(box, "_flyProp", FlyProp(Child(go, "FlyCoins", typeof(RectTransform)), SysteItemType.Diamond));
        AdsButtonTaskReward ads = Child(go, "Ads", typeof(RectTransform), typeof(Image), typeof(Button)).AddComponent<AdsButtonTaskReward>();
        Set(ads, "_boxContainer", box);
        Set(box, "_adsButton", ads);
        Set(box, "_collectButton", Button(go, "Collect", box.RewardAndClose).gameObject);
        Set(box, "_numText", Part<Text>(go, "Num"));
        Set(box, "_coinAnim", Part<SkeletonGraphic>(go, "CoinAnim"));
        Set(box, "_coinImg", Child(go, "CoinImage", typeof(RectTransform), typeof(Image)));
    }

    // EvaluationBox: a tap on a star calls OnStarClick with its count.
    private static void MapUIRatingGame(GameObject go) {
        EvaluationBox box = Box<EvaluationBox>(go);
        go.AddComponent<CanvasGroup>();
        Toggle[] stars = new Toggle[5];
        for (int i = 0; i < stars.Length; i++) {
            stars[i] = Part<Toggle>(go, "Star" + (i + 1));
            UnityEventTools.AddIntPersistentListener(stars[i].gameObject.AddComponent<Button>().onClick, box.OnStarClick, i + 1);
        }
        Set(box, "stars", stars);
        Button(go, "Confirm", box.OnConfirm);
        Button(go, "Close", box.OnClose);
    }

    private static void RatingGameFeedbackBox(GameObject go) {
        RatingGameFeedbackBox box = Box<RatingGameFeedbackBox>(go);
        box._inputContent = Child(go, "InputContent", typeof(RectTransform));
        box._input = Part<InputField>(box._inputContent, "Input");
        box._endHolder = Part<RectTransform>(go, "EndHolder");
        Button(box._inputContent, "Confirm", box.OnConfirm);
        Button(go, "Close", box.OnClose);
    }

    private static Alert Alert(GameObject go) {
        Alert alert = Box<Alert>(go);
        alert.txtMessage = Part<Text>(go, "Message");
        return alert;
    }

    private static void ResourcesDownloadBox(GameObject go) {
        ResourcesDownloadBox box = Box<ResourcesDownloadBox>(go);
        box.disconnectView = Child(go, "Disconnect");
        box.downloadInfoView = Child(go, "DownloadInfo");
        box.downloadSize = Part<Text>(box.downloadInfoView, "Size");
        box.downloadProgress = Part<ProgressBar>(box.downloadInfoView, "Progress");
        Set(box.downloadProgress, "fillImage", Part<Image>(box.downloadProgress.gameObject, "Fill"));
        Set(box.downloadProgress, "progressText", Part<Text>(box.downloadProgress.gameObject, "Text"));
        box.downloadStartButton = Button(box.downloadInfoView, "Start", box.OnStart).gameObject;
        box.downloadPauseButton = Button(box.downloadInfoView, "Pause", box.OnPause).gameObject;
        Button(go, "Close", box.OnClose);
    }

    // CheatPanel: its buttons (Popup/CheatButton) are made when it shows.
    private static void CheatPanel(GameObject go) {
        CheatPanel panel = Box<CheatPanel>(go);
        Set(panel, "bg", Part<RectTransform>(go, "Bg"));
        panel._inputField = Part<InputField>(go, "Input");
        panel._userId = Part<Text>(go, "UserId");
        panel._groupId = Part<Text>(go, "GroupId");
        panel._seedId = Part<Text>(go, "SeedId");
        panel.gameServerUrl = Part<Text>(go, "GameServerUrl");
        panel.levelInfoText = Part<Text>(go, "LevelInfo");
        panel.commonText = Part<Text>(go, "Common");
        panel.timeText = Part<Text>(go, "Time");
        panel.userTimeText = Part<InputField>(go, "UserTime");
        panel.userTimeText.placeholder = Part<Text>(panel.userTimeText.gameObject, "Placeholder");
        panel.userTimeSetButton = Part<Button>(go, "SetUserTime");
        Button(go, "Close", panel.OnClose);
    }

    private static T Box<T>(GameObject go) where T : Component {
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    private static T Part<T>(GameObject parent, string name) where T : Component {
        return Child(parent, name, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    private static Button Button(GameObject parent, string name, UnityAction onClick) {
        Button button = Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private static UITextLanguage Label(GameObject parent, string name, string langKey = null) {
        UITextLanguage label = Child(parent, name, typeof(RectTransform), typeof(Text), typeof(UITextLanguage)).GetComponent<UITextLanguage>();
        label.checkStartKeys = new string[0];
        label.langKey = langKey;
        return label;
    }

    private static FlyProp FlyProp(GameObject go, SysteItemType type) {
        FlyProp fly = go.AddComponent<FlyProp>();
        fly.item = new SystemAwardItem(type, 0, 0);
        return fly;
    }
}
