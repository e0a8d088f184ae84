/*
 * Plays the shop, the lives box, the daily bonus and the mail box through the game's own buttons,
 * each inside a GamePlayer run. GamePlayer's statics such as Launch, Await and Tap are used
 * without its name through using static. Purchase tests tap the top bar's gold button to reach the
 * diamond shop's first pack. Some wrap the run in a billing server that a LocalServer serves for
 * one host. AssertFirstPackGranted then checks cash, the purchase record and any stored server
 * answer. Tests that span a restart pass one data path to two Run calls, so the second launch
 * reads what the first saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GamePlayer;
using Object = UnityEngine.Object;

public class ShopTests {
    [Fact]
    public void BuyDiamonds_StoreLeavesUnpaid_GrantsNothing() {
        GamePlayer.Run(BuyUnpaid);
    }

    /// <summary>
    /// Without StoreBilling.TestSetPaid the store leaves the purchase unpaid, so the prompt shows
    /// its failed view and nothing is granted.
    /// </summary>
    private static void BuyUnpaid() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;

        BuyFirstPack();
        PurchasePromptBox prompt = Await<PurchasePromptBox>();

        Assert.True(prompt.failedView.activeSelf);
        Assert.False(prompt.succView.activeSelf);
        AssertFirstPackGranted(user, cash, false);
    }

    [Theory]
    [InlineData("YOUR_SIGN_KEY", true)]
    [InlineData("ANOTHER_KEY", false)]
    public void BuyDiamonds_PaidPurchaseCheckedByBillingServer_GrantsDiamondsOnlyIfAccepted(string signKey, bool accepted) {
        // The billing server is up only for the one game run; accepted tells BuyPaid which outcome
        // to expect.
        WithBillingServer(signKey, () => GamePlayer.Run(BuyPaid, accepted));
    }

    // The billing server rejects a purchase signed with another key.
    private static void BuyPaid(bool accepted) {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        // Marks the store purchase as paid, so the purchase goes on to the billing server for its
        // check.
        StoreBilling.TestSetPaid(true);

        BuyFirstPack();
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<PurchasePromptBox>() != null, 20, true));

        // The failed view shows exactly when the server refused the purchase.
        Assert.Equal(!accepted, Object.FindObjectOfType<PurchasePromptBox>().failedView.activeSelf);
        AssertFirstPackGranted(user, cash, accepted);
    }

    [Fact]
    public void BuyDiamonds_PaidPurchaseCheckedAsTheGameCloses_GrantedAtNextStart() {
        string path = GamePlayer.NewDataPath();
        // The billing server runs only for the first run; the second run, on the same data path,
        // has no server and must use the answer kept by the first.
        WithBillingServer("YOUR_SIGN_KEY", () => GamePlayer.Run(BuyAndClose, path));
        GamePlayer.Run(RestartAfterPurchase, path);
    }

    // The server's answer is kept, and the game ends before its prompt shows.
    private static void BuyAndClose() {
        Launch();
        int cash = GameManager.Instance.User.Cash;
        StoreBilling.TestSetPaid(true);

        BuyFirstPack();
        // The run waits only until an answer is stored under the first pack's store id, then ends
        // before the game acts on it.
        Assert.True(GamePlayer.RunUntil(() => PurchaseBillingHelper.Instance.GetPurchaseResults(FirstShopIapId()).Count > 0, 20, true));

        Assert.Null(Object.FindObjectOfType<PurchasePromptBox>());
        Assert.Equal(cash, GameManager.Instance.User.Cash);
    }

    private static void RestartAfterPurchase() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;

        // At the next start the kept answer brings up the success prompt and the grant, and
        // AssertFirstPackGranted checks that the answer is used up.
        Assert.True(Await<PurchasePromptBox>().succView.activeSelf);
        AssertFirstPackGranted(user, cash, true);
    }

    [Fact]
    public void SaleGift_ComesUpByItselfForAPlayerOfSomeDays() {
        string path = GamePlayer.NewDataPath();
        GamePlayer.Run(PlayDaysAndLevels, path);
        GamePlayer.Run(SeeSaleGift, path);
    }

    // The player has cleared the promotion's level (and seen the bonus levels open after the last level),
    // installed four days ago, and holds under 500 diamonds.
    private static void PlayDaysAndLevels() {
        Launch();
        UserModel user = GameManager.Instance.User;
        Assert.Null(Object.FindObjectOfType<CoinSaleGiftBoxPop>());
        // Puts the player one level past the level where the first promotion comes out.
        user.LevelStatus.Reset(CommonConfig.FirstPromotionComeOutLevel + 1);
        // Install time is in seconds here: 4 × 24 × 3600 = 345600, four days back.
        user.InstallTime -= 4 * 24 * 3600;
        SetField(BonusDataManager.Instance, "maxLevel", CommonConfig.maxOpenedLevel);
        // Takes away all but 499 diamonds, whatever the start; 1200 diamonds, for example, lose
        // 701.
        user.ReduceCash(user.Cash - 499, UseCashSourceType.EnergyBuy);
        // Saved so that the second run, on the same data path, loads this player.
        GameManager.Instance.SaveData();
    }

    private static void SeeSaleGift() {
        Launch();
        CoinSaleGiftBoxPop box = Await<CoinSaleGiftBoxPop>();

        // The sale gift shown is grade 0, titled gift_0 and offering 200 gold.
        Assert.Equal("gift_0", box.Title.langKeyTail);
        Assert.Equal("200", box.Gold.text);
        Assert.Equal(0, DiamondShopBox.CurrentGift.Grade);
    }

    [Fact]
    public void SaleGift_RestartKeepsItsTimeRunning() {
        string path = GamePlayer.NewDataPath();
        GamePlayer.Run(PlayDaysAndLevels, path);
        GamePlayer.Run(SeeSaleGiftAndLeave, path);
        // At least a second passes, so at the restart the gift's left time must be below its full
        // duration.
        System.Threading.Thread.Sleep(1000);
        GamePlayer.Run(RestartDuringSaleGift, path);
    }

    // The app goes to the background, which saves the user.
    private static void SeeSaleGiftAndLeave() {
        SeeSaleGift();
        EngineLoop.Pause(true);
    }

    // The gift started before the restart runs on, and no gift starts anew.
    private static void RestartDuringSaleGift() {
        // Taken before launch: a gift time earlier than this was set by the earlier run, not anew
        // at this start.
        long restarted = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        Launch();
        GamePlayer.RunFrames(30);
        Assert.Equal(0, DiamondShopBox.CurrentGift.Grade);
        Assert.True(DiamondShopBox.lastGiftTime < restarted);
        // The left time lies between 1 and the duration minus 1, so the gift is neither over nor
        // restarted.
        Assert.InRange(DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey), 1, DiamondShopBox.CurrentGift.DurationTime - 1);
        Assert.Null(Object.FindObjectOfType<CoinSaleGiftBoxPop>());
    }

    [Fact]
    public void RefillLives_HeartPlusOpensLivesBoxAndBuyPaysDiamonds_FillsLives() {
        GamePlayer.Run(RefillLives);
    }

    private static void RefillLives() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        // Three lives are taken away, so the lives box opens on its countdown view with a buy
        // button.
        user.EnergyStatus.ReduceEnergy(3);

        // Tap taps the named child of the given object, here the top bar's heart plus.
        Tap(GameObject.Find("UserInfo"), "Heart");
        EnergyBox box = Await<EnergyBox>();
        Assert.True(box.countdownView.activeSelf);
        Tap(box, "CountDown/Buy");

        Assert.True(user.EnergyStatus.IsFull);
        // A full refill costs diamondPriceOfFullEnergy diamonds. For example, 500 diamonds and a
        // price of 60 leave 440.
        Assert.Equal(cash - CommonConfig.diamondPriceOfFullEnergy, user.Cash);
    }

    [Fact]
    public void RefillLives_TooFewDiamonds_OpensDiamondShopAndSpendsNothing() {
        GamePlayer.Run(RefillLivesShort);
    }

    private static void RefillLivesShort() {
        Launch();
        UserModel user = GameManager.Instance.User;
        // Leaves one diamond under the refill price. With a price of 60, for example, 59 diamonds
        // remain.
        user.ReduceCash(user.Cash - (CommonConfig.diamondPriceOfFullEnergy - 1), UseCashSourceType.EnergyBuy);
        user.EnergyStatus.ReduceEnergy(3);
        int energy = user.EnergyStatus.Energy;

        Tap(GameObject.Find("UserInfo"), "Heart");
        Tap(Await<EnergyBox>(), "CountDown/Buy");

        // With too few diamonds the buy opens the diamond shop instead, and cash and lives stay as
        // they were.
        Await<DiamondShopBox>();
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
        // The day's award items are summed by type, since a day may hold more than one item of a
        // kind.
        List<SystemAwardItem> awards = HopDailyBonusConfig.Current.GetAwardAtDay(day).awailableItems;
        int diamonds = awards.Where(award => award.type == SysteItemType.Diamond).Sum(award => award.num);
        int livesAward = awards.Where(award => award.type == SysteItemType.Energy).Sum(award => award.num);
        // The checks below need a day that awards both diamonds and lives.
        Assert.True(diamonds > 0 && livesAward > 0);
        user.EnergyStatus.ReduceEnergy(1);
        int lives = user.EnergyStatus.Energy;

        OpenDailyBonusAndClaim();

        Assert.Equal(cash + diamonds, user.Cash);
        Assert.Equal(lives + livesAward, user.EnergyStatus.Energy);
        // The top bar's lives text still shows the count from before the claim.
        Assert.Equal(lives.ToString(), UserInfo.Current.energyPropertyView.text.text);
        // Claiming moves the bonus on to the next day.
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

        OpenDailyBonusAndClaim();

        Assert.Equal(spoons + 1, user.GetProp(PropsType.Spoon));
        // The cycle day gives no diamonds, only the spoon, and the day index still moves from 2 to
        // 3.
        Assert.Equal(cash, user.Cash);
        Assert.Equal(3, user.dailybonus.dayIndex);
    }

    // What the map's daily bonus entry (HopUIDailyBonusEntry.OnClick) calls; the entry shows only past the enabling level and time.
    private static void OpenDailyBonusAndClaim() {
        PopupPanelManager.Current.ShowDailyBonus();
        // Waits for the bonus panel, since it does not open in the same frame as the call.
        Assert.True(GamePlayer.RunUntil(() => HopUIDailyBonus.Current != null, 10));
        Tap(HopUIDailyBonus.Current, "Claim");
    }

    [Fact]
    public void Mail_ClaimAttachmentFromLetterGrantsItAndRemovesMail() {
        GamePlayer.Run(ClaimMail);
    }

    // The map's mail entry (HopUIMailBoxEntry.OnClick) opens the mail box.
    private static void ClaimMail() {
        Launch();
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        // The welcome mail is added locally, and its attachment is checked to be diamonds, so the
        // grant shows in cash.
        MailData mail = MailManager.current.AddLocalMail("mail_welcome");
        SystemAwardItem attachment = mail.systemAwardItem;
        Assert.Equal(SysteItemType.Diamond, attachment.type);

        // The entry's button may come later than the entry, so the test waits for it before
        // tapping.
        Assert.True(GamePlayer.RunUntil(() => Object.FindObjectOfType<HopUIMailBoxEntry>().GetComponentInChildren<Button>() != null));
        EventSystem.Tap(Object.FindObjectOfType<HopUIMailBoxEntry>().GetComponentInChildren<Button>().gameObject);
        Assert.True(GamePlayer.RunUntil(() => MailBoxUI.current != null, 10));
        // Among the list's items, the one with this mail's id is opened through its Accept button.
        Tap(Array.Find(Object.FindObjectsOfType<MailItemInfo>(), item => item.mailId == mail.ID), "Accept");
        Assert.True(GamePlayer.RunUntil(() => MailLetterPaper.current != null, 10));
        Tap(MailLetterPaper.current, "Claim");

        Assert.Equal(cash + attachment.num, user.Cash);
        // The mail data is gone at once, while its list item goes only after one more frame.
        Assert.Null(MailManager.current.GetMailData(mail.ID));
        GamePlayer.RunFrames(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<MailItemInfo>(), item => item.mailId == mail.ID);
    }

    // The top bar's gold plus opens the shop, which shows its first pack's name; the pack's buy button is tapped.
    private static void BuyFirstPack() {
        Tap(GameObject.Find("UserInfo"), "Gold");
        DiamondShopBox shop = Await<DiamondShopBox>();
        // One frame passes before the first item's name is read.
        GamePlayer.RunFrames(1);
        Assert.Equal("Handful of diamonds", shop.transform.Find("Scroll/Grid/Normal/shopItem0/Name").GetComponent<Text>().text);
        Tap(shop, "Scroll/Grid/Normal/shopItem0/Buy");
    }

    // The first pack's diamonds and purchase record, granted or not; no server answer is left.
    private static void AssertFirstPackGranted(UserModel user, int cash, bool granted) {
        DiamondPayItem payItem = DiamondPayConfig.Current.diamondPayItems[0];
        // When granted, cash rises by the diamond award of the pack's IAP item; otherwise it stays
        // as it was.
        Assert.Equal(cash + (granted ? IAPConfig.Current.GetIAPItemByKey(payItem.iapKey).GetAwardNum(SysteItemType.Diamond) : 0), user.Cash);
        // Over the full price range, the most expensive purchase record is the pack's iapKey when
        // granted and null when nothing was bought.
        Assert.Equal(granted ? payItem.iapKey : null, user.GetExpensivestPurchaseRecord(0, int.MaxValue));
        Assert.Empty(PurchaseBillingHelper.Instance.GetPurchaseResults(FirstShopIapId()));
    }

    private static string FirstShopIapId() {
        // Turns the first pack's iapKey into its IAP item and then into the id the stored server
        // answers are kept under.
        return IAPConfig.Current.GetIAPIDByItem(IAPConfig.Current.GetIAPItemByKey(DiamondPayConfig.Current.diamondPayItems[0].iapKey));
    }

    private static void WithBillingServer(string signKey, Action run) {
        // The billing server listens on the port LocalServer.With gives it and signs with signKey,
        // while b-api.gamesvc.example leads there for the run.
        LocalServer.With(port => BillingServer.Start(port, signKey), run, "b-api.gamesvc.example");
    }
}
