using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerInputTests {
    [Fact]
    public void PlayerInput_LinesTapIntoLevel1AndADragMakesAMatch() {
        GamePlayer.Run(PlayLevelFromLines);
    }

    // The README's session: the map's Play, the start box's Play, then the red piece at (315, 885) dragged up onto
    // (315, 735), which lines up three reds; the screen then shows 19 moves (the top bar's digits 1 and 9).
    private static void PlayLevelFromLines() {
        PlayerInput input = new PlayerInput(new StringReader("wait 60\ntap ButtonPlay\nwait 30\ntap Startbox/ButtonPlay\nwait 200\ndrag 315 885 315 735\nwait 60\nscreen\n"));
        StringWriter screen = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(screen);
        try {
            GamePlayer.Start();
            Assert.True(GamePlayer.RunUntil(() => { input.BeforeFrame(); return screen.ToString().Contains("scenes:"); }, 60, true));
        } finally {
            Console.SetOut(console);
        }
        Assert.True(SceneManager.GetSceneByName("LevelScene").isLoaded);
        Assert.Equal(19, LevelController.Current.level.moves);
        Assert.True(LevelController.Current.level.targets[0].GetRemainNum() <= 7);
        Assert.Contains("animation UI/TopBar/Moves/Tens: 1", screen.ToString());
        Assert.Contains("animation UI/TopBar/Moves/Ones: 9", screen.ToString());
    }
}
