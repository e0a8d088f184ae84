using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests {
    [Fact]
    public void Boot_LauncherLoaderLoadsBuildIndex1() {
        GamePlayer.Start();
        GamePlayer.RunFrames(1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LauncherLoader>());

        GamePlayer.RunFrames(2);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("LauncherScene", SceneManager.GetActiveScene().name);
    }
}
