/*
 * Drives the game's UI through GamePlayer's Tap and Shown helpers. The music toggle is checked
 * across two runs on one data path, and its state is read from SoundManager's private fields by
 * name. The social tab is run against a LocalServer reached through UNITY_HOSTS, with Facebook
 * sign-in expected to fail. Lives are bought from the lives box that the start box opens when the
 * user has none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GamePlayer;

public class SettingsSocialLivesTests {
    [Fact]
    public void Settings_MusicOffStopsItAlsoAfterRestart_MusicOnPlaysAgain() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(SwitchMusicOff, dataPath);
        GamePlayer.Run(RestartAndSwitchMusicOn, dataPath);
    }

    // The map's setting button opens the settings; their Music toggle switches the music. Going to the background saves.
    private static void SwitchMusicOff() {
        Launch();
        Assert.False(MusicStopped());
        Tap(OpenSettings(), "Music");
        Assert.True(MusicStopped());
        EngineLoop.Pause(true);
    }

    private static void RestartAndSwitchMusicOn() {
        Launch();
        // After the restart the map music is current yet still stopped, which shows the off state
        // saved by the first run came back. Renaming _musicName or _musicStopped breaks these
        // reflection reads.
        Assert.Equal("Map", GetField(SoundManager.Instance, "_musicName"));
        Assert.True(MusicStopped());
        Tap(OpenSettings(), "Music");
        Assert.False(MusicStopped());
    }

    private static SettingBox OpenSettings() {
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonSetting");
        return Shown<SettingBox>();
    }

    private static bool MusicStopped() {
        return (bool)GetField(SoundManager.Instance, "_musicStopped");
    }

    [Fact]
    public void SocialTab_FailedFacebookSignIn_HidesConnectingOverlayAndKeepsConnect() {
        using (LocalServer server = new LocalServer("GameServer.dll")) {
            // UNITY_HOSTS is process-wide, so it is cleared in finally even when the run fails.
            // The using block then kills the server process.
            Environment.SetEnvironmentVariable("UNITY_HOSTS", LocalServer.Hosts(server.Port, "hop-api.gamesvc.example", "time-api.example"));
            try {
                GamePlayer.Run(FailedSignIn);
            } finally {
                Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
            }
        }
    }

    // Home, then the neighbours' tab; its Connect shows the connecting overlay while the stand-in refuses the sign-in.
    // The tab shows once its entrance task is finished.
    private static void FailedSignIn() {
        Launch();
        GameManager.Instance.User.GetTaskInfo(GameConfig.VISITING_UNLOCK_TASK).SetStatus(TaskStatus.Finish, false);
        // The social steps wait for connectivity first; this call passes no limit, so RunUntil
        // uses its own default.
        Assert.True(RunUntil(() => NetworkStatus.Instance.IsConnectivity));
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonHome");
        Assert.True(RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 5));
        MapUIInfo home = UnityEngine.Object.FindObjectOfType<MapUIInfo>();
        Tap(home, "MapUISocialToggle");
        Assert.True(RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Social, 5));
        GameObject connect = home.transform.Find("MapUISocial/Content/Scroll/Items/Facebook/Connect").gameObject;
        EventSystem.Tap(connect);
        // The overlay is checked straight after the tap, before any frame runs, because the failed
        // sign-in hides it again within a few frames.
        Assert.True(ConnectingServerCanvas.instance.IsShowing);

        Assert.True(RunUntil(() => !ConnectingServerCanvas.instance.IsShowing, 5));
        Assert.False(FacebookHelper.Instance.IsLoggedIn);
        Assert.True(connect.activeSelf);

        // The tab takes no debug keys: A adds no test friend, H leaves it open.
        int friends = GameManager.Instance.User.sortedFriend.Length;
        Input.PressKey(KeyCode.A);
        Input.PressKey(KeyCode.H);
        GamePlayer.RunFrames(10);
        Assert.Equal(friends, GameManager.Instance.User.sortedFriend.Length);
        Assert.Equal(HopEnvStatus.Social, HopEnvController.Current.Status);
    }

    [Fact]
    public void LivesBox_BuyFromStartBox_LivesFlyToTopBarAfterBoxCloses() {
        GamePlayer.Run(BuyLives);
    }

    // With no lives, the start box's Play opens the lives box; Buy fills the lives and the box fades out at once.
    private static void BuyLives() {
        Launch();
        UserModel user = GameManager.Instance.User;
        // With energy at zero, the start box's Play leads to the lives box instead of the level.
        user.EnergyStatus.Energy = 0;
        // Cash is raised by exactly the full-refill price, so Buy has at least that much on top of
        // whatever the user already held.
        user.AddCash(CommonConfig.diamondPriceOfFullEnergy, TrackGotSource.Visit);
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonPlay");
        Tap(Shown<LevelStart>(), "ButtonPlay");
        EnergyBox box = Shown<EnergyBox>();
        TextWriter console = Console.Error;
        StringWriter logged = new StringWriter();
        // Console.Error is captured during the purchase so that any logged exception fails the
        // test; finally restores the old writer either way.
        Console.SetError(logged);
        try {
            Tap(box, "CountDown/Buy");
            Transform effects = UIManager.Instance.GetHolderByType(UIHolderType.Effect);
            HashSet<FlyProp> flown = new HashSet<FlyProp>();
            Assert.True(RunUntil(() => {
                // Fly copies may appear and be destroyed between checks, so every active one seen
                // in any frame goes into a set. The wait ends once the destroyed box compares
                // equal to null, five distinct copies have been seen, and none remain.
                flown.UnionWith(Array.FindAll(effects.GetComponentsInChildren<FlyProp>(), copy => copy.gameObject.activeSelf));
                return box == null && flown.Count == 5 && effects.GetComponentsInChildren<FlyProp>().Length == 0;
            }, 10));
        } finally {
            Console.SetError(console);
        }
        Assert.DoesNotContain("Exception", logged.ToString());
        Assert.Equal(5, user.EnergyStatus.Energy);
    }
}
