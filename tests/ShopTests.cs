using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuabeRex.Purchase;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SceneContent;

public class ShopTests {
    [Fact]
    public void BuyDiamonds_StoreLeavesUnpaid_GrantsNothing() {
        GamePlayer.Run(BuyUnpaid);
    }

    private static void BuyUnpaid() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;

        DiamondShopItem item = OpenShop();
        item.OnBuy();
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<PurchasePromptBox>() != null, 10));

        PurchasePromptBox prompt = Object.FindObjectOfType<PurchasePromptBox>();
        Assert.True(prompt.failedView.activeSelf);
        Assert.False(prompt.succView.activeSelf);
        Assert.Equal(cash, user.Cash);
        Assert.Null(user.GetExpensivestPurchaseRecord(0, int.MaxValue));
    }

    [Fact]
    public void BuyDiamonds_PaidPurchaseCheckedByBillingServer_GrantsDiamonds() {
        WithBillingServer("YOUR_SIGN_KEY", () => GamePlayer.Run(BuyPaid));
    }

    private static void BuyPaid() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        StoreBilling.TestSetPaid(true);

        DiamondShopItem item = OpenShop();
        DiamondPayItem payItem = DiamondPayConfig.Current.diamondPayItems[0];
        item.OnBuy();
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<PurchasePromptBox>() != null, 20, true));

        Assert.False(Object.FindObjectOfType<PurchasePromptBox>().failedView.activeSelf);
        Assert.Equal(cash + IAPConfig.Current.GetIAPItemByKey(payItem.iapKey).GetAwardNum(SysteItemType.Diamond), user.Cash);
        Assert.Equal(payItem.iapKey, user.GetExpensivestPurchaseRecord(0, int.MaxValue));
        Assert.Empty(PurchaseBillingHelper.Instance.GetPurchaseResults(FirstShopIapId()));
    }

    [Fact]
    public void BuyDiamonds_BillingServerRejectsPurchase_GrantsNothing() {
        WithBillingServer("ANOTHER_KEY", () => GamePlayer.Run(BuyRejected));
    }

    private static void BuyRejected() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        StoreBilling.TestSetPaid(true);

        DiamondShopItem item = OpenShop();
        item.OnBuy();
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<PurchasePromptBox>() != null, 20, true));

        Assert.True(Object.FindObjectOfType<PurchasePromptBox>().failedView.activeSelf);
        Assert.Equal(cash, user.Cash);
        Assert.Null(user.GetExpensivestPurchaseRecord(0, int.MaxValue));
        Assert.Empty(PurchaseBillingHelper.Instance.GetPurchaseResults(FirstShopIapId()));
    }

    [Fact]
    public void RefillLives_EnergyBoxBuyPaysDiamonds_FillsLives() {
        GamePlayer.Run(RefillLives);
    }

    private static void RefillLives() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        user.EnergyStatus.ReduceEnergy(3);
        DeclareEnergyBox();

        PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(null), PopupPanelWayType.Normal);
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<EnergyBox>() != null, 10));
        EnergyBox box = Object.FindObjectOfType<EnergyBox>();
        Assert.True(box.countdownView.activeSelf);
        box.OnBuy();

        Assert.True(user.EnergyStatus.IsFull);
        Assert.Equal(cash - CommonConfig.diamondPriceOfFullEnergy, user.Cash);
    }

    [Fact]
    public void RefillLives_TooFewDiamonds_OpensDiamondShopAndSpendsNothing() {
        GamePlayer.Run(RefillLivesShort);
    }

    private static void RefillLivesShort() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.ReduceCash(user.Cash - (CommonConfig.diamondPriceOfFullEnergy - 1), UseCashSourceType.EnergyBuy);
        user.EnergyStatus.ReduceEnergy(3);
        int energy = user.EnergyStatus.Energy;
        DeclareEnergyBox();
        DeclareShopPrefabs();

        PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(null), PopupPanelWayType.Normal);
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<EnergyBox>() != null, 10));
        Object.FindObjectOfType<EnergyBox>().OnBuy();

        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<DiamondShopBox>() != null, 10));
        Assert.Equal(CommonConfig.diamondPriceOfFullEnergy - 1, user.Cash);
        Assert.Equal(energy, user.EnergyStatus.Energy);
    }

    [Fact]
    public void DailyBonus_ClaimGrantsTheDaysAwardsAndMovesToNextDay() {
        GamePlayer.Run(ClaimDailyBonus);
    }

    private static void ClaimDailyBonus() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        int day = user.dailybonus.dayIndex;
        List<SystemAwardItem> awards = HopDailyBonusConfig.Current.GetAwardAtDay(day).awailableItems;
        int diamonds = awards.Where(award => award.type == SysteItemType.Diamond).Sum(award => award.num);
        int livesAward = awards.Where(award => award.type == SysteItemType.Energy).Sum(award => award.num);
        Assert.True(diamonds > 0 && livesAward > 0);
        user.EnergyStatus.ReduceEnergy(1);
        int lives = user.EnergyStatus.Energy;
        DeclareDailyBonus();

        BuildMapButtons().AddComponent<HopUIDailyBonusEntry>().OnClick();
        Assert.True(GamePlayer.RunUntil(() => HopUIDailyBonus.Current != null, 10));
        HopUIDailyBonus.Current.Claim();

        Assert.Equal(cash + diamonds, user.Cash);
        Assert.Equal(lives + livesAward, user.EnergyStatus.Energy);
        Assert.Equal(lives.ToString(), UserInfo.Current.energyPropertyView.text.text);
        Assert.Equal(day + 1, user.dailybonus.dayIndex);
    }

    [Fact]
    public void DailyBonus_DayPastTheFixedDaysClaimsItsCycleDaysAward() {
        GamePlayer.Run(ClaimCycleDailyBonus);
    }

    // Day 2 has no fixed bonus: DailyBonusCycle gives day 2 of the cycle a spoon.
    private static void ClaimCycleDailyBonus() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.dailybonus.dayIndex = 2;
        int spoons = user.GetProp(PropsType.Spoon);
        int cash = user.Cash;
        DeclareDailyBonus();

        BuildMapButtons().AddComponent<HopUIDailyBonusEntry>().OnClick();
        Assert.True(GamePlayer.RunUntil(() => HopUIDailyBonus.Current != null, 10));
        HopUIDailyBonus.Current.Claim();

        Assert.Equal(spoons + 1, user.GetProp(PropsType.Spoon));
        Assert.Equal(cash, user.Cash);
        Assert.Equal(3, user.dailybonus.dayIndex);
    }

    [Fact]
    public void Mail_ClaimAttachmentFromLetterGrantsItAndRemovesMail() {
        GamePlayer.Run(ClaimMail);
    }

    private static void ClaimMail() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        MailData mail = MailManager.current.AddLocalMail("mail_welcome");
        SystemAwardItem attachment = mail.systemAwardItem;
        Assert.Equal(SysteItemType.Diamond, attachment.type);
        DeclareMailPrefabs();

        MailManager.current.ShowMailBoxUI();
        Assert.True(GamePlayer.RunUntil(() => MailBoxUI.current != null, 10));
        MailItemInfo row = Array.Find(Object.FindObjectsOfType<MailItemInfo>(), item => item.mailId == mail.ID);
        row.Accept();
        Assert.True(GamePlayer.RunUntil(() => MailLetterPaper.current != null, 10));
        MailLetterPaper.current.OnClaim();

        Assert.Equal(cash + attachment.num, user.Cash);
        Assert.Null(MailManager.current.GetMailData(mail.ID));
        GamePlayer.RunFrames(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<MailItemInfo>(), item => item.mailId == mail.ID);
    }

    // Starts the game as the Player does and waits for the map, with the top bar's counters in place.
    private static void Launch() {
        GamePlayer.Start();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance != null && GameManager.Instance.isLaunched
            && SceneManager.GetSceneByName("MapScene").isLoaded && File.Exists(userDb)));
    }

    private static string FirstShopIapId() {
        return IAPConfig.Current.GetIAPIDByItem(IAPConfig.Current.GetIAPItemByKey(DiamondPayConfig.Current.diamondPayItems[0].iapKey));
    }

    private static void WithBillingServer(string signKey, Action run) {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = BillingServer.Start(port, signKey);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "b-api.gamesvc.example=127.0.0.1:" + port);
        try {
            run();
        } finally {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
            server.Close();
        }
    }

    // Opens the diamond shop as the top bar's gold plus button does and gives its first item.
    private static DiamondShopItem OpenShop() {
        DeclareShopPrefabs();
        PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.UserBar, null, null));
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<DiamondShopBox>() != null, 10));
        GamePlayer.RunFrames(1);
        return Object.FindObjectOfType<DiamondShopBox>().items[0];
    }

    private static void DeclareShopPrefabs() {
        EngineLoop.DeclarePrefab("Popup/DiamondShop", go => {
            go.AddComponent<RectTransform>();
            DiamondShopBox box = go.AddComponent<DiamondShopBox>();
            box.MoreBtn = Child(go, "MoreBtn");
            box.BgRect = Child(go, "Bg", typeof(RectTransform)).GetComponent<RectTransform>();
            box.scrollRect = Child(go, "Scroll", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            box.Rect_Grid = Child(go, "Grid", typeof(RectTransform)).GetComponent<RectTransform>();
            box.Rect_Gift = Child(box.Rect_Grid.gameObject, "Gift", typeof(RectTransform)).GetComponent<RectTransform>();
            box.Rect_Normail = Child(box.Rect_Grid.gameObject, "Normal", typeof(RectTransform)).GetComponent<RectTransform>();
            box.items = new DiamondShopItem[DiamondPayConfig.Current.diamondPayItems.Count];
            for (int i = 0; i < box.items.Length; i++) {
                GameObject tile = Child(box.Rect_Normail.gameObject, "shopItem" + i, typeof(RectTransform));
                DiamondShopItem item = tile.AddComponent<DiamondShopItem>();
                item.hotIcon = Child(tile, "Hot");
                item.bestValueIcon = Child(tile, "BestValue");
                item.icon = Child(tile, "Icon", typeof(Image)).GetComponent<Image>();
                item.num = Child(tile, "Num", typeof(Text)).GetComponent<Text>();
                item.name = Label(tile, "Name");
                item.price = Child(tile, "Price", typeof(Text)).GetComponent<Text>();
                box.items[i] = item;
            }
        });
        foreach (IAPItem iapItem in IAPConfig.Current.items) {
            EngineLoop.DeclarePrefab("IconPrefabs/" + iapItem.icon, go => go.AddComponent<Image>().sprite = new Sprite());
        }
        EngineLoop.DeclarePrefab("Popup/PurchasePromptBox", go => {
            go.AddComponent<RectTransform>();
            PurchasePromptBox box = go.AddComponent<PurchasePromptBox>();
            box.succView = Child(go, "Succ");
            box.succIcon = Child(box.succView, "Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            box.succName = Label(box.succView, "Name");
            box.succButton = Child(box.succView, "Continue", typeof(Image), typeof(Button)).GetComponent<Button>();
            box.infoGold = Child(box.succView, "Gold");
            Child(box.infoGold, "Num", typeof(Text));
            box.infoUnlimite = Child(box.succView, "Unlimited");
            Child(box.infoUnlimite, "Num", typeof(Text));
            box.infoItem = Child(box.succView, "Item");
            Child(box.infoItem, "Icon", typeof(Image));
            Child(box.infoItem, "Num", typeof(Text));
            box.failedView = Child(go, "Failed");
            box.failedTitle = Label(box.failedView, "Title");
            box.failedDes = Label(box.failedView, "Des");
            box.failedButton = Label(box.failedView, "Button");
        });
    }

    private static void DeclareEnergyBox() {
        EngineLoop.DeclarePrefab("Popup/EnergyBox", go => {
            go.AddComponent<RectTransform>();
            EnergyBox box = go.AddComponent<EnergyBox>();
            box.fullView = Child(go, "Full");
            box.fullSendButton = Child(box.fullView, "Send");
            box.countdownView = Child(go, "CountDown");
            box.countdownText = Child(box.countdownView, "Time", typeof(Text)).GetComponent<Text>();
            box.countdownBuyButtonCostText = Child(box.countdownView, "Cost", typeof(Text)).GetComponent<Text>();
            box.countdownAskButton = Child(box.countdownView, "Ask");
            box.titleFull = Child(go, "TitleFull");
            box.titleCountDown = Child(go, "TitleCountDown");
            box.flyProp = FlyLives(Child(go, "FlyLives"));
            GameObject ads = Child(go, "Ads", typeof(Image), typeof(Button));
            AdsButtonEnergy adsButton = ads.AddComponent<AdsButtonEnergy>();
            SetField(adsButton, "flyProp", FlyLives(ads));
            SetField(box, "_adsButton", adsButton);
        });
    }

    // The map's side-button column (map UI content), to hold an entry button.
    private static GameObject BuildMapButtons() {
        GameObject holder = new GameObject("MapButtons");
        holder.SetActive(false);
        holder.AddComponent<RectTransform>();
        MapButtonEntryContainer container = holder.AddComponent<MapButtonEntryContainer>();
        container.inCurveAction = container.outCurveAction = container.upCurveAction = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        GameObject entry = Child(holder, "Entry", typeof(RectTransform));
        holder.SetActive(true);
        return entry;
    }

    private static void DeclareDailyBonus() {
        EngineLoop.DeclarePrefab("Popup/DailyBonus", go => {
            go.AddComponent<RectTransform>();
            HopUIDailyBonus box = go.AddComponent<HopUIDailyBonus>();
            SetField(box, "boxAnimationContainer", Child(go, "Box", typeof(RectTransform)).GetComponent<RectTransform>());
            HopUIDailyBonusCell[] cells = new HopUIDailyBonusCell[HopDailyBonusModel.CYCLE_COUNT];
            for (int i = 0; i < cells.Length; i++) {
                GameObject cellObj = Child(go, "Day" + (i + 1));
                HopUIDailyBonusCell cell = cells[i] = cellObj.AddComponent<HopUIDailyBonusCell>();
                cell.bgSelected = Child(cellObj, "BgSelected");
                cell.boxOpened = Child(cellObj, "BoxOpened");
                cell.boxClosed = Child(cellObj, "BoxClosed");
                cell.checkMark = Child(cellObj, "CheckMark");
                cell.titleNormal = Child(cellObj, "Title");
                cell.titleSelected = Child(cellObj, "TitleSelected");
            }
            SetField(box, "_cells", cells);
        });
        EngineLoop.DeclarePrefab("UIRewardAnimation/DailyBonusBox", go => {
            go.AddComponent<RectTransform>();
            Child(go, "Spine", typeof(RectTransform), typeof(SkeletonGraphic));
        });
    }

    private static void DeclareMailPrefabs() {
        EngineLoop.DeclarePrefab("Popup/MailBox", go => {
            go.AddComponent<RectTransform>();
            MailBoxUI box = go.AddComponent<MailBoxUI>();
            box.scrollRect = Child(go, "Scroll", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            box.itemParent = Child(box.scrollRect.gameObject, "Content", typeof(RectTransform)).transform;
            box.acceptAllButton = Child(go, "AcceptAll", typeof(Image), typeof(Button)).GetComponent<Button>();
            GameObject row = Child(box.itemParent.gameObject, "MailItem", typeof(RectTransform));
            MailItemInfo item = row.AddComponent<MailItemInfo>();
            item.icon = Child(row, "Icon", typeof(Image)).GetComponent<Image>();
            item.content = Child(row, "Content", typeof(Text)).GetComponent<Text>();
            item.BtnRefuse = Child(row, "Refuse");
            item.headIcon = Child(row, "Head").AddComponent<HeadIcon>();
            item.iconList = new Sprite[Enum.GetValues(typeof(MailData.EMailType)).Length];
            for (int i = 0; i < item.iconList.Length; i++) {
                item.iconList[i] = new Sprite();
            }
            box.itemTemplate = item;
        });
        EngineLoop.DeclarePrefab("Popup/MailLetterPaper", go => {
            go.AddComponent<RectTransform>();
            MailLetterPaper paper = go.AddComponent<MailLetterPaper>();
            paper.reward = Child(go, "Reward", typeof(RectTransform));
            Child(paper.reward, "Image", typeof(Image));
            Child(paper.reward, "Num", typeof(RectTransform), typeof(Text));
            paper.Text_Content = Child(go, "Content", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            GameObject photo = Child(go, "Photo");
            paper.photoParent = new[] { photo.transform };
            paper.photo = new[] { Child(photo, "Image", typeof(RawImage)).GetComponent<RawImage>() };
        });
    }

    private static FlyProp FlyLives(GameObject go) {
        FlyProp fly = go.AddComponent<FlyProp>();
        fly.item = new SystemAwardItem(SysteItemType.Energy, 0, 0);
        return fly;
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (Type component in components) {
            go.AddComponent(component);
        }
        return go;
    }

    private static UITextLanguage Label(GameObject parent, string name) {
        UITextLanguage label = Child(parent, name, typeof(Text), typeof(UITextLanguage)).GetComponent<UITextLanguage>();
        label.checkStartKeys = new string[0];
        return label;
    }
}
