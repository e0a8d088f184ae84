using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneContent;

public class AdsAndNoticesTests {
    [Fact]
    public void AdsButtonEnergy_NoAdReady_ShowsNoAdsAndGivesNoLife() {
        GamePlayer.Run(NoAdReady);
    }

    private static void NoAdReady() {
        Launch();
        EngineLoop.DeclarePrefab("Popup/Alert_NoAds", box => box.AddComponent<AlertNoAds>());
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        lives.Energy = 3;

        NewEnergyAdsButton().GetComponent<Button>().onClick.Invoke();

        Assert.True(GamePlayer.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertNoAds>() != null, 5));
        GamePlayer.RunFrames(30);
        Assert.Equal(3, lives.Energy);
    }

    [Fact]
    public void AdsButtonEnergy_AdPlayed_GivesOneLife() {
        GamePlayer.Run(AdPlayed);
    }

    private static void AdPlayed() {
        AppLovin.TestSetAdReady(true);
        Launch();
        UserModel user = GameManager.Instance.User;
        user.EnergyStatus.Energy = 3;
        int remainEnergyAds = user.videoAdsModel.remainCountEnergy;

        NewEnergyAdsButton().GetComponent<Button>().onClick.Invoke();

        Assert.True(GamePlayer.RunUntil(() => user.EnergyStatus.Energy != 3, 5));
        Assert.Equal(4, user.EnergyStatus.Energy);
        Assert.Equal(remainEnergyAds - 1, user.videoAdsModel.remainCountEnergy);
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
    public void RatingFeedbackBox_Confirm_SendsTextToGameServer() {
        int port = FreePort();
        GameServer.GameStore store = new GameServer.GameStore();
        HttpListener listener = StartGameServer(port, store);
        try {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", "hop-api.gamesvc.example=127.0.0.1:" + port);
            GamePlayer.Run(RatingFeedback);
        } finally {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
            listener.Close();
        }
        List<JsonObject> feedback = (List<JsonObject>)GetField(store, "_feedback");
        JsonObject sent = Assert.Single(feedback);
        Assert.Equal("The lives come back too slowly", (string)sent["content"]);
        Assert.Equal("2", (string)sent["ratingStars"]);
    }

    private static void RatingFeedback() {
        EngineLoop.DeclarePrefab("Popup/RatingGameFeedbackBox", box => {
            RatingGameFeedbackBox feedbackBox = box.AddComponent<RatingGameFeedbackBox>();
            feedbackBox._input = new GameObject("Input", typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
            feedbackBox._input.transform.SetParent(box.transform, false);
            feedbackBox._inputContent = new GameObject("InputContent", typeof(RectTransform));
            feedbackBox._inputContent.transform.SetParent(box.transform, false);
            feedbackBox._endHolder = new GameObject("EndHolder", typeof(RectTransform)).transform;
            feedbackBox._endHolder.SetParent(box.transform, false);
        });
        Launch();
        RatingGameFeedbackBox.ratingStars = 2;
        ConfirmFeedback(string.Empty);
        ConfirmFeedback("The lives come back too slowly");

        Assert.True(GamePlayer.RunUntil(() => ((System.Collections.IList)GetField(GameServerHelper.Instance, "_offlineQueue")).Count == 0, 10));
    }

    private static void ConfirmFeedback(string text) {
        PopupPanelManager.Current.ShowRatingGameFeedbackBox();
        RatingGameFeedbackBox feedbackBox = null;
        Assert.True(GamePlayer.RunUntil(() => (feedbackBox = UnityEngine.Object.FindObjectOfType<RatingGameFeedbackBox>()) != null, 5));
        GamePlayer.RunFrames(30);
        feedbackBox._input.text = text;
        feedbackBox.OnConfirm();
        Assert.True(GamePlayer.RunUntil(() => feedbackBox == null, 5));
    }

    private static void Launch() {
        GamePlayer.Start();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched && SceneManager.GetSceneByName("MapScene").isLoaded && File.Exists(userDb)));
    }

    // The energy box's ad button, as the box's prefab holds it: a Button with the script and the life icon that flies.
    private static AdsButtonEnergy NewEnergyAdsButton() {
        GameObject buttonObject = new GameObject("AdsButton", typeof(RectTransform), typeof(Button));
        GameObject icon = new GameObject("FlyProp", typeof(RectTransform));
        icon.transform.SetParent(buttonObject.transform, false);
        FlyProp flyProp = icon.AddComponent<FlyProp>();
        flyProp.item = new SystemAwardItem(SysteItemType.Energy, null, 1);
        AdsButtonEnergy button = buttonObject.AddComponent<AdsButtonEnergy>();
        SetField(button, "flyProp", flyProp);
        return button;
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

    private static int FreePort() {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static object GetField(object target, string name) {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}
