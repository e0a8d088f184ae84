using System;
using System.IO;
using Xunit;

public class PlayerInputTests {
    [Fact]
    public void PlayerInput_LinesTapIntoLevel1AndADragMakesAMatch() {
        GamePlayer.Run(PlayLevelFromLines);
    }

    // The README's session: the map's Play, the start box's Play, then the red piece at (315, 885) dragged down onto
    // (315, 735), which lines up three reds; the screen's moves (the top bar's two digits) fall from 20 to 19.
    private static void PlayLevelFromLines() {
        PlayerInput input = new PlayerInput(new StringReader("wait 60\ntap ButtonPlay\nwait 30\ntap Startbox/ButtonPlay\nwait 240\nscreen\ndrag 315 885 315 735\nwait 60\nscreen\n"));
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            GamePlayer.Start();
            Assert.True(GamePlayer.RunUntil(() => { input.BeforeFrame(); return output.ToString().Split("scenes: LevelScene").Length == 3; }, 60, true));
        } finally {
            Console.SetOut(console);
        }
        string[] screens = output.ToString().Split("scenes: LevelScene");
        Assert.Contains("Moves/Tens: 2", screens[1]);
        Assert.Contains("Moves/Ones: 0", screens[1]);
        foreach (string red in new[] { "315 885", "465 735", "615 735" }) {
            Assert.Contains("piece " + red + ": brick1_0", screens[1]);
        }
        Assert.Contains("Moves/Tens: 1", screens[2]);
        Assert.Contains("Moves/Ones: 9", screens[2]);
        Assert.Equal(19, LevelController.Current.level.moves);
        Assert.True(LevelController.Current.level.targets[0].GetRemainNum() <= 7);
    }
}
