using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GamePlayer;

public class AdsAndNoticesTests {
    [Fact]
    public void AdsButtonEnergy_AdGoneBeforeTheTap_ShowsNoAdsAndGivesNoLife() {
        WithGameServer(new GameServer.GameStore(), () => GamePlayer.Run(NoAdReady));
    }

    // The lives box shows its ad button while an ad is ready; the ad is gone by the tap.
    private static void NoAdReady() {
        AppLovin.TestSetAdReady(true);
        Launch();
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        lives.Energy = 3;
        GameObject ads = OpenLivesBoxAdsButton();
        AppLovin.TestSetAdReady(false);

        EventSystem.Tap(ads.gameObject);

        Await<AlertNoAds>();
        Assert.False(ads.activeSelf);
        GamePlayer.RunFrames(30);
        Assert.Equal(3, lives.Energy);
    }

    [Fact]
    public void AdsButtonEnergy_AdPlayed_GivesOneLife() {
        WithGameServer(new GameServer.GameStore(), () => GamePlayer.Run(AdPlayed));
    }

    private static void AdPlayed() {
        AppLovin.TestSetAdReady(true);
        Launch();
        UserModel user = GameManager.Instance.User;
        user.EnergyStatus.Energy = 3;
        int remainEnergyAds = user.videoAdsModel.remainCountEnergy;

        EventSystem.Tap(OpenLivesBoxAdsButton().gameObject);

        Assert.True(GamePlayer.RunUntil(() => user.EnergyStatus.Energy != 3, 5));
        Assert.Equal(4, user.EnergyStatus.Energy);
        Assert.Equal(remainEnergyAds - 1, user.videoAdsModel.remainCountEnergy);
    }

    // The top bar's heart opens the lives box. Ads show online, to players the game server marks as not paying
    // (a new save is marked paying until the server answers), once the unlock time is past (VideoAdsConfig's
    // unlockDays: 0 from the install). It is put a second ahead as a second begins, so that the first look, however
    // long the start took, comes before it.
    private static GameObject OpenLivesBoxAdsButton() {
        Assert.True(GamePlayer.RunUntil(() => NetworkStatus.Instance.IsConnectivity));
        GameManager.Instance.User.adsPaid = false;
        long second = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        Assert.True(GamePlayer.RunUntil(() => QuabeRex.Utils.TimeUtil.GetUTCTimestamp() > second, 5));
        GameManager.Instance.User.videoAdsModel._nextUnlockTimeGlobal = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp() + 1;
        Tap(GameObject.Find("UserInfo"), "Heart");
        EnergyBox box = Await<EnergyBox>();
        Assert.False(box.transform.Find("Ads").gameObject.activeSelf);
        Tap(box, "Close");
        long firstLook = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        Assert.True(GamePlayer.RunUntil(() => box == null && QuabeRex.Utils.TimeUtil.GetUTCTimestamp() > firstLook, 5));

        Tap(GameObject.Find("UserInfo"), "Heart");
        GameObject ads = Await<EnergyBox>().transform.Find("Ads").gameObject;
        Assert.True(ads.activeSelf);
        return ads;
    }

    [Fact]
    public void LifeFullNotification_ScheduledWhenLivesRefill() {
        GamePlayer.Run(LifeFullNotification);
    }

    private static void LifeFullNotification() {
        Launch();
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        lives.Energy = 2;
        GamePlayer.RunFrames(2);

        // What the game handed to the Java notificator: startAlarm(ticker, title, content, app, delay, id).
        object controller = GetField(NotificationManager.Instance, "_androidNotifier");
        object notificator = GetField(controller, "_notiObject");
        object[] alarm = ((Dictionary<string, object[]>)GetField(notificator, "_staticCalls"))["startAlarm"];
        Assert.Equal(NotificationManager.LIFE_FULL_NOTI_ID, (int)alarm[5]);
        // Three lives missing, each a full interval away (less a second if the clock ticked since the drop).
        Assert.InRange((int)alarm[4], 3 * lives.MaxEnergyTime - 1, 3 * lives.MaxEnergyTime);
    }

    [Fact]
    public void RatingFeedback_FromSettingsRate_SendsTextButNotEmptyText() {
        GameServer.GameStore store = new GameServer.GameStore();
        WithGameServer(store, () => GamePlayer.Run(RatingFeedback));
        List<JsonObject> feedback = (List<JsonObject>)GetField(store, "_feedback");
        JsonObject sent = Assert.Single(feedback);
        Assert.Equal("The lives come back too slowly", (string)sent["content"]);
        Assert.Equal("2", (string)sent["ratingStars"]);
    }

    private static void RatingFeedback() {
        Launch();
        ConfirmFeedback(string.Empty);
        ConfirmFeedback("The lives come back too slowly");

        Assert.True(GamePlayer.RunUntil(() => ((System.Collections.IList)GetField(GameServerHelper.Instance, "_offlineQueue")).Count == 0, 10));
    }

    // Settings' rate button opens the rating box; two stars of five lead to the feedback box.
    private static void ConfirmFeedback(string text) {
        Tap(OpenSettings(), "Rate");
        Tap(Await<EvaluationBox>(), "Star2");
        RatingGameFeedbackBox feedbackBox = Await<RatingGameFeedbackBox>();
        GamePlayer.RunFrames(30);
        feedbackBox._input.ActivateInputField();
        feedbackBox._input.text = text;
        feedbackBox._input.DeactivateInputField();
        Tap(feedbackBox._inputContent, "Confirm");
        Assert.True(GamePlayer.RunUntil(() => feedbackBox == null, 5));
        if (text.Length > 0) {
            Tap(Await<Alert>(), "OK");
        }
        GamePlayer.RunFrames(30);
    }

    [Fact]
    public void Settings_TogglesMusicAndSoundAndOpensSupportsUnreadConversation() {
        GamePlayer.Run(ChangeSettings);
    }

    private static void ChangeSettings() {
        Helpshift.HelpshiftSdk.TestSetUnreadCount(1);
        Launch();
        UserModel user = GameManager.Instance.User;
        SettingBox box = OpenSettings();
        Assert.True(box.musicToggle.isOn && box.soundToggle.isOn);
        Assert.True(box.newSupportCautionAnim.gameObject.activeSelf);

        Tap(box, "Music");
        Tap(box, "Sound");
        Tap(box, "Support");
        GamePlayer.RunFrames(1);

        Assert.False(user.MusicEnabled);
        Assert.False(user.SoundEnabled);
        Assert.False(HopHelpshift.Instance.hasNewMessage);
        Assert.False(box.newSupportCautionAnim.gameObject.activeSelf);
    }

    // MapUINormal's setting button (OnSettingClick) opens the settings.
    private static SettingBox OpenSettings() {
        PopupPanelManager.Current.ShowSettingBox();
        return Await<SettingBox>();
    }

    [Fact]
    public void QuitGame_QuitBoxsQuitButtonEndsTheGame() {
        GamePlayer.Run(QuitGame);
    }

    // Back on the map opens the quit-game box.
    private static void QuitGame() {
        Launch();
        Input.ReleaseKey(KeyCode.Escape);
        Tap(Shown<GameQuitComfirmBox>(), "Quit");

        Assert.True(EngineLoop.QuitRequested);
    }

    // The game server answers the game's requests and its clock, which the ad buttons need to be online.
    internal static void WithGameServer(GameServer.GameStore store, Action run) {
        LocalServer.With(port => StartGameServer(port, store), run, "hop-api.gamesvc.example", "time-api.example");
    }

    private static HttpListener StartGameServer(int port, GameServer.GameStore store) {
        MethodInfo handle = typeof(GameServer.Program).GetMethod("Handle", BindingFlags.NonPublic | BindingFlags.Static);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return;
                }
                handle.Invoke(null, new object[] { context, store, "YOUR_SIGN_KEY" });
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }
}
