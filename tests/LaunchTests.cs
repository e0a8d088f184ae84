/*
 * Starts the game through GamePlayer and checks three things: the boot path into the launcher
 * scene, first-install versus returning-user state, and that a run ending on its own leaves online
 * time saved. Two-run tests pass one data path to both runs, so the second run only sees what the
 * first left under persistentDataPath.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests {
    [Fact]
    public void Boot_LauncherLoaderLoadsBuildIndex1() {
        GamePlayer.Run(Boot);
    }

    private static void Boot() {
        GamePlayer.Start();
        GamePlayer.RunFrames(1);
        Assert.NotNull(Object.FindObjectOfType<LauncherLoader>());

        // Two more frames give the loader time to switch scenes, after which the active scene must
        // be build index 1 and named LauncherScene.
        GamePlayer.RunFrames(2);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("LauncherScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Launch_FirstStartSavesNewUser_SecondStartLoadsIt() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(FirstStart, dataPath);
        GamePlayer.Run(SecondStart, dataPath);
    }

    private static void FirstStart() {
        GamePlayer.Launch();
        Assert.True(GameManager.Instance.NewInstallUser);
        Assert.False(string.IsNullOrEmpty(GameManager.Instance.User.devId));
        // The new device id goes into a file under the shared data path, so that SecondStart,
        // started on the same path, can compare the id it loads against it.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "devId.txt"), GameManager.Instance.User.devId);
    }

    private static void SecondStart() {
        GamePlayer.Launch();
        Assert.False(GameManager.Instance.NewInstallUser);
        Assert.Equal(File.ReadAllText(Path.Combine(Application.persistentDataPath, "devId.txt")), GameManager.Instance.User.devId);

        // The loading screen shown again from its hide's callback finishes showing.
        bool shown = false;
        LoadingTips.Instance.Show(false, () => LoadingTips.Instance.Hide(() => LoadingTips.Instance.Show(false, () => shown = true)));
        // RunUntil returns false if the nested show's callback has not set shown within the limit.
        Assert.True(GamePlayer.RunUntil(() => shown, 10));
    }

    [Fact]
    public void Player_LastFrameQuitsAndSavesTheOnlineTime() {
        string dataPath = GamePlayer.NewDataPath();
        GamePlayer.Run(PlayerRunsOut, dataPath);
        GamePlayer.Run(OnlineTimeSaved, dataPath);
    }

    private static void PlayerRunsOut() {
        // Program.Main is called directly with a single argument, must return 0, and must leave a
        // quit request behind. OnlineTimeSaved then reads the saved online time back from the same
        // data path.
        Assert.Equal(0, Program.Main(new[] { "300" }));
        Assert.True(EngineLoop.QuitRequested);
    }

    private static void OnlineTimeSaved() {
        GamePlayer.Launch();
        Assert.True(GameManager.Instance.User.TodayOnlineTime > 0);
    }
}
