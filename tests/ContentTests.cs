using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GamePlayer;

// Jobs that the scenes' and prefabs' content carries: the prompt, the ad buttons and the map's tutorial.
public class ContentTests {
    [Fact]
    public void Prompt_AddFriendOnAVisitShowsRequestSent() {
        GamePlayer.Run(AddFriendOnVisit);
    }

    // The neighbours tab's visit button starts a random visit; offline, the game makes up the home.
    private static void AddFriendOnVisit() {
        Launch();
        HopEnvController.Current.StartVisit(string.Empty);
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Visit, 10));
        GamePlayer.RunFrames(30);

        Tap(HopEnvController.Current.uiRoot, "MapUIVisit/AddFriend");
        PromptInfo prompt = PromptInfo.Current;
        Assert.True(prompt.gameObject.activeSelf);
        Assert.Equal(LangConfig.Current.GetLangByKey("AddFriendSendedToast"), prompt.proText.text);
        Assert.True(GamePlayer.RunUntil(() => !prompt.gameObject.activeSelf, 5));
    }

    [Fact]
    public void Add5Box_AdsButton_NoAdShowsNoAdsAlert_PlayedAdGivesFiveMoves() {
        AdsAndNoticesTests.WithGameServer(new GameServer.GameStore(), () => {
            GamePlayer.Run(Add5NoAd);
            GamePlayer.Run(Add5AdPlayed);
        });
    }

    // The ad is gone by the tap: the no-ads alert, the button hides, no moves.
    private static void Add5NoAd() {
        AppLovin.TestSetAdReady(true);
        AddFiveStep box = RunOutOfMoves();
        AppLovin.TestSetAdReady(false);

        Tap(box, "Ads");
        Await<AlertNoAds>();
        Assert.False(box.transform.Find("Ads").gameObject.activeSelf);
        Assert.Equal(0, LevelController.Current.level.moves);
    }

    // The ad plays: five moves, one ad counted and the button's cooldown started.
    private static void Add5AdPlayed() {
        AppLovin.TestSetAdReady(true);
        AddFiveStep box = RunOutOfMoves();
        VideoAdsModel ads = GameManager.Instance.User.videoAdsModel;
        int remain = ads.remainCountTotal;

        Tap(box, "Ads");
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.level.moves == 5, 10));
        Assert.Equal(remain - 1, ads.remainCountTotal);
        Assert.True(ads.nextResetTimeAdd5 > Timmer.localTimeStamp);
    }

    [Fact]
    public void WinBox_AdsButton_PlayedAdMultipliesCoins_TopBarHoldsThemAllBackUntilTheyFlyIn() {
        AdsAndNoticesTests.WithGameServer(new GameServer.GameStore(), () => GamePlayer.Run(WinBoxAdPlayed));
    }

    // The win box's ad multiplies the level's coins; as they fly to the top bar, its gold holds back every coin still in the air.
    private static void WinBoxAdPlayed() {
        AppLovin.TestSetAdReady(true);
        LevelController controller = PlayLevelTests.EnterLevel(1);
        AllowAds();
        TargetModel target = controller.level.targets[0];
        target.AddNumElim(target.GetRemainNum());
        PlayLevelTests.PlayHint();
        UILevelReward reward = Shown<UILevelReward>();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        int coins = (int)(LevelTopBar.Current.CoinReward * (1f + VideoAdsConfig.Current.levelWinCoinsTimes));

        Tap(reward, "DoubleCoins");
        Assert.True(GamePlayer.RunUntil(() => user.Cash == cash - LevelTopBar.Current.CoinReward + coins && reward.continueWord.gameObject.activeSelf, 10));
        EventSystem.Tap(reward.gameObject);
        Assert.Equal((user.Cash - coins).ToString(), UserInfo.Current.goldPropertyView.text.text);
    }

    // Level 1 played online by a player past the ads' unlock, whose last move doesn't reach the target, brings the +5 box with its ad button.
    private static AddFiveStep RunOutOfMoves() {
        LevelController controller = PlayLevelTests.EnterLevel(1);
        AllowAds();
        Assert.Null(LevelBottomBar.Current.GetItem(PropsType.Cross));
        controller.level.targets[0].AddNumReq(1000);
        controller.level.moves = 1;
        // seeds_1: dragging (2,1) down lines up three 1s.
        PlayLevelTests.Drag(controller.level.currentGrid.GetCellAt(2, 1), controller.level.currentGrid.GetCellAt(1, 1));
        AddFiveStep box = Shown<AddFiveStep>();
        Assert.True(box.transform.Find("Ads").gameObject.activeSelf);
        return box;
    }

    // Online, marked by the game server as not paying, past the install days that lock the ads.
    private static void AllowAds() {
        Assert.True(GamePlayer.RunUntil(() => NetworkStatus.Instance.IsConnectivity));
        UserModel user = GameManager.Instance.User;
        user.adsPaid = user.adsPaid1 = false;
        user.videoAdsModel._nextUnlockTimeGlobal = 0;
    }

    [Fact]
    public void TaskTab_AdEntryShowsAndItsAdOpensTheRewardBox() {
        AdsAndNoticesTests.WithGameServer(new GameServer.GameStore(), () => GamePlayer.Run(TaskTabAd));
    }

    private static void TaskTabAd() {
        AppLovin.TestSetAdReady(true);
        Launch();
        AllowAds();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;

        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonHome");
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 5));
        Transform ads = Object.FindObjectOfType<MapUITask>().transform.Find("Ads");
        Assert.True(ads.gameObject.activeSelf);
        Assert.Equal("Fix up the sofa", ads.parent.Find("Items/T_GardenSofa/Name").GetComponent<UnityEngine.UI.Text>().text);

        Tap(ads, "Content");
        Shown<VideoAdsRewardBox>();
        Assert.Equal(cash + VideoAdsConfig.Current.taskCoinsReward, user.Cash);
    }

    [Fact]
    public void StartBox_Level2TutorialOnMapShowsItsTextAndATapEndsIt() {
        GamePlayer.Run(StartBoxTutorial);
    }

    // Level 1's start box shows the colour bomb (unlocked at level 2) locked; tutoConf step 1 shows on level 2's. The map's play button opens each.
    private static void StartBoxTutorial() {
        Launch();
        LevelStart start = OpenStartBox();
        Assert.Equal("Level 1", start.levelTitle.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(start.props, prop => prop.transform.Find("lockedView").gameObject.activeSelf));
        // A locked booster shows only its lock, an unlocked one its number or "+".
        foreach (Prop prop in start.props) {
            string[] shown = System.Array.ConvertAll(prop.GetComponentsInChildren<RectTransform>(), view => view.name);
            Assert.Equal(prop == start.props[2] ? 0 : 1, System.Array.FindAll(shown, name => name == "selectedView" || name == "numView" || name == "addView").Length);
        }
        Tap(start, "Close");
        Assert.True(GamePlayer.RunUntil(() => !start.gameObject.activeSelf, 5));

        GameManager.Instance.User.LevelStatus.Reset(2);
        OpenStartBox();
        tutoBtn view = Await<tutoBtn>();
        Assert.Equal("tutor.desc.1", view.npcViews[0].text.langKey);
        Assert.Equal(LangConfig.Current.GetLangByKey("tutor.desc.1"), view.npcViews[0].text.GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(view.npcViews[0].text.gameObject.activeInHierarchy);

        EventSystem.Tap(view.gameObject);
        Assert.True(GamePlayer.RunUntil(() => view == null && !TutorManager.isTutorAct(), 5));
    }

    private static LevelStart OpenStartBox() {
        GamePlayer.RunFrames(30);
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonPlay");
        return Shown<LevelStart>();
    }
}
