using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static GamePlayer;

public class SettingsSocialLivesTests {
    [Fact]
    public void LivesBox_BuyFromStartBox_LivesFlyToTopBarAfterBoxCloses() {
        GamePlayer.Run(BuyLives);
    }

    // With no lives, the start box's Play opens the lives box; Buy fills the lives and the box fades out at once.
    private static void BuyLives() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.EnergyStatus.Energy = 0;
        user.AddCash(CommonConfig.diamondPriceOfFullEnergy, TrackGotSource.Visit);
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonPlay");
        Tap(Shown<LevelStart>(), "ButtonPlay");
        EnergyBox box = Shown<EnergyBox>();
        TextWriter console = Console.Error;
        StringWriter logged = new StringWriter();
        Console.SetError(logged);
        try {
            Tap(box, "CountDown/Buy");
            Transform effects = UIManager.Instance.GetHolderByType(UIHolderType.Effect);
            HashSet<FlyProp> flown = new HashSet<FlyProp>();
            Assert.True(RunUntil(() => {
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
