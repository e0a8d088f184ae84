using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CutsceneTests {
    [Fact]
    public void PlayCutscene_EventsRunInOrderAndCallerHearsFinish() {
        GamePlayer.Run(PlayStory);
    }

    private static void PlayStory() {
        DeclareStory();
        LevelEditorTests.LaunchToMap();
        BlackBar blackBar = BuildCutsceneUI();
        List<HopEnvStatus> statuses = new List<HopEnvStatus>();
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, statuses.Add);
        List<CutsceneStartType> finishes = new List<CutsceneStartType>();
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, (cutscene, startType) => finishes.Add(startType));

        Cutscene story = CutsceneManager.Current.Play("Story", CutsceneStartType.Event, true);
        bool finished = false;
        story.CutsceneFinished += (sender, e) => finished = true;
        Assert.True(blackBar.IsShow);
        Assert.Same(story, CutsceneManager.Current.Get(CutsceneStartType.Block));

        Assert.True(GamePlayer.RunUntil(() => finished, 10));
        Assert.Equal(new[] { HopEnvStatus.Cutscene, HopEnvStatus.Task, HopEnvStatus.Cutscene, HopEnvStatus.Normal }, statuses);
        Assert.Equal(new[] { CutsceneStartType.Event }, finishes);
        Assert.False(blackBar.IsShow);
        Assert.False(CutsceneManager.Current.Has(CutsceneStartType.Block));
        GamePlayer.RunFrames(1);
        Assert.True(story == null);
    }

    [Fact]
    public void SkipButton_SkipsBlockingCutsceneToItsEnd() {
        GamePlayer.Run(SkipStory);
    }

    private static void SkipStory() {
        DeclareStory();
        LevelEditorTests.LaunchToMap();
        BlackBar blackBar = BuildCutsceneUI();
        Cutscene story = CutsceneManager.Current.Play("Story", CutsceneStartType.Event, true);
        bool finished = false;
        story.CutsceneFinished += (sender, e) => finished = true;
        GamePlayer.RunFrames(3);
        Assert.True(SkipButton.Current.IsShow);
        List<HopEnvStatus> statuses = new List<HopEnvStatus>();
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, statuses.Add);

        SkipButton.Current.OnClick();
        Assert.True(finished);
        Assert.Equal(new[] { HopEnvStatus.Task, HopEnvStatus.Cutscene, HopEnvStatus.Normal }, statuses);
        Assert.False(blackBar.IsShow);
        Assert.False(SkipButton.Current.IsShow);
    }

    [Fact]
    public void MailEvent_DeliversMailAndHoldsCutsceneForItsStay() {
        GamePlayer.Run(DeliverMail);
    }

    private static void DeliverMail() {
        EngineLoop.DeclarePrefab("Cutscenes/Mail", go => {
            go.AddComponent<Cutscene>();
            NewLocalMailEvent mail = SceneContent.Child(go, "Mail").AddComponent<NewLocalMailEvent>();
            mail.Firetime = 0.2f;
            mail.localMailID = "1.6.0";
            mail.StayTime = 1f;
            StatusEvent(go, "ShowTask", 0.3f, HopEnvStatus.Task);
        });
        LevelEditorTests.LaunchToMap();
        BuildCutsceneUI();
        Assert.Null(MailManager.current.GetMailData("1.6.0"));
        Cutscene cutscene = CutsceneManager.Current.Play("Mail", CutsceneStartType.Event, true);
        bool finished = false;
        cutscene.CutsceneFinished += (sender, e) => finished = true;

        GamePlayer.RunFrames(15);
        Assert.NotNull(MailManager.current.GetMailData("1.6.0"));
        Assert.Equal(HopEnvStatus.Cutscene, HopEnvController.Current.Status);
        GamePlayer.RunFrames(15);
        Assert.False(finished);
        Assert.True(GamePlayer.RunUntil(() => finished, 10));
        Assert.Equal(HopEnvStatus.Task, HopEnvController.Current.Status);
    }

    // The cutscene prefab: the story puts the map in task mode, then back in cutscene mode. The
    // later event comes first under the cutscene, so only the firetimes give the order.
    private static void DeclareStory() {
        EngineLoop.DeclarePrefab("Cutscenes/Story", go => {
            go.AddComponent<Cutscene>();
            StatusEvent(go, "BackToCutscene", 1f, HopEnvStatus.Cutscene);
            StatusEvent(go, "ShowTask", 0.5f, HopEnvStatus.Task);
        });
    }

    private static void StatusEvent(GameObject cutscene, string name, float firetime, HopEnvStatus status) {
        HopEvncontrollerStatusEvent statusEvent = SceneContent.Child(cutscene, name).AddComponent<HopEvncontrollerStatusEvent>();
        statusEvent.Firetime = firetime;
        statusEvent.status = status;
    }

    // The map scene's black bars (the Player's).
    private static BlackBar BuildCutsceneUI() {
        return HopEnvController.Current.uiOverlayRoot.GetComponentInChildren<BlackBar>(true);
    }
}
